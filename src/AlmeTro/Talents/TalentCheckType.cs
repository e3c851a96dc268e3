/*
 * Talent presence check: TalentExists (0) or TalentDoesntExist (1).
 */
namespace AlmeTro.Talents
{
    public enum TalentCheckType
    {
        TalentExists, TalentDoesntExist
    }
}
