/*
 * Shuffle outcomes with None at 0 and Loyalties last at 8.
 */
namespace GartaRel
{
    public enum ShufflePossibilities
    {
        None, WeaponUpgrade, NewWeapon, RelicUpgrade, NewRelic, Fusion,FusionUpgrade, Flask, Loyalties
    }
}
