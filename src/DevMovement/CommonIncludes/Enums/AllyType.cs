namespace GartaRel {
    public enum AllyType
    {
        Champion, Summon, Sentry
    }
}
