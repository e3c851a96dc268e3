namespace AlmeTro.Talents
{
    public enum EnemyClass
    {
        Any, Figther, Mage, Archers
    }

    public enum EnemyTier
    {
        Any, Common, Uncommon, Rare, Elite, Legendary
    }

    public enum EnemyType
    {
        Any, Normal, BlackedOut
    }
}
