/*
 * Curse kinds, with None at 0 as the default value.
 */
namespace GartaRel
{
    public enum CurseTypes
    {
        None, Blazing, Healer, Regenerator, HealCutter
    }
}
