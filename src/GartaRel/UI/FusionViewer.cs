/*
 * Shows one talent as a card: its icon, its name, and a background picked by its rarity.
 */
using TalvoNo;
using AlmeTro.Currency;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel.UI
{
    public class FusionViewer : MonoBehaviour
    {
        public Image weaponIcon;
        public Image bg;
        public TextMeshProUGUI weaponName;
        public System.Collections.Generic.List<Sprite> bgs;

        public void Init(Talent talent)
        {
            if(talent == null) return;
            weaponIcon.sprite = talent.icon;
            weaponName.text = talent.TalentName;
            // Common through Epic map to bgs entries 0 to 3, and every other rarity uses entry 4,
            // so the list needs at least five sprites.
            bg.sprite = talent.rarity switch
            {
                Rarity.Common => bgs[0],
                Rarity.Uncommon => bgs[1],
                Rarity.Rare => bgs[2],
                Rarity.Epic => bgs[3],
                _ => bgs[4]
            };
        }
    }
}
