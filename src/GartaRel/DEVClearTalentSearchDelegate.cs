/*
 * Parameterless void delegate type for a talent-search clear event.
 */
namespace GartaRel
{
    public delegate void DEVClearTalentSearchDelegate();
}
