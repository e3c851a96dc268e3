/*
 * Unlockable categories, valued 0 (Heroes) to 5 (Hidden).
 */
namespace GartaRel
{
    public enum UnlockableType
    {
        Heroes,Weapons, Relics, Maps, General, Hidden
    }
}
