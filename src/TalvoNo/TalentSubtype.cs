/*
 * Talent subtypes; DontApply through Alchemist match HitboxFaction's names and values 0 to 11, and
 * None equals 0.
 */
namespace TalvoNo
{
    public enum TalentSubtype
    {
        DontApply, Loyalty, Cursed, Smith, Templar, Priest, Elementalist,Necromancer, Paladin, Bloodmancer, Engineer, Alchemist, Duelist, AlchemistArmy, None = DontApply
    }
}
