/*
 * Enemy class, tier and type filters; in each, All aliases Any at 0, which is also the default
 * value.
 */
namespace AlmeTro.Talents
{
    public enum EnemyClass
    {
        Any, Figther, Mage, Archers, All = Any
    }

    public enum EnemyTier
    {
        Any, Common, Uncommon, Rare, Elite, Legendary, All = Any
    }

    public enum EnemyType
    {
        Any, Normal, BlackedOut, All = Any
    }
}
