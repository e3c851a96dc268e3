/*
 * Rarities valued 0 to 4, then DontApply at 5, which None aliases; the numbers do not match those
 * in Rarity.
 */
namespace TalvoNo
{
    public enum TalentRarity 
    { 
        Common, Uncommon, Rare, Epic, Legendary, DontApply, None = DontApply
    }
}
