/*
 * Five pickup kinds, valued 0 (PhysicalPower) to 4 (Health).
 */
namespace GartaRel
{
    public enum PickupType
    {
        PhysicalPower, MagicPower, Armor, MagicArmor, Health
    }
}
