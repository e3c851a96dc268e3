using System.Text;


namespace TalvoNo
{
    /// <summary>
    /// Fifteen talent categories, Blessing 0 to Ultimate 14; inserting a member shifts every later
    /// value.
    /// </summary>
    public enum TalentType
    {
        Blessing, 
        Relic,
        Artifact,
        Weapon,
        TalentTree,
        Effect,
        Hidden,
        Racial,
        Fusion,
        Glyph,
        Rune,
        Ability,
        Page,
        Curse,
        Ultimate
    }
}
