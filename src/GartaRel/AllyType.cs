/*
 * Ally kinds; Minion aliases Summon and Sentries aliases Sentry, so each pair compares equal.
 */
namespace GartaRel {
    public enum AllyType
    {
        Champion, Summon, Sentry, Minion = Summon, Sentries = Sentry
    }
}
