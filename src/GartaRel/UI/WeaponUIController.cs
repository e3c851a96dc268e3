/*
 * Fills the weapon slots with the hero's weapon and fusion talents in creation order. It refreshes
 * on start, when a talent is added or removed, and when a UI opens or closes.
 */
using System.Collections.Generic;
using System.Linq;
using JALMEFEN.UI;
using TalvoNo;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel.UI
{
    public class WeaponUIController : MonoBehaviour
    {
        public List<WeaponViewer> weapons;
        
        private void Start()
        {
            Hero.Instance.TalentProxy.OnAddTalent += WeaponUpdate;
            Hero.Instance.TalentProxy.OnRemoveTalent += WeaponUpdate;
            UIManager.Instance.OnCloseUI += WeaponUpdate;
            UIManager.Instance.OnOpenUI += WeaponUpdate;
            WeaponUpdate();
        }

        private void WeaponUpdate()
        {
            List<Talent> allWeapons = Hero.Instance.TalentProxy.talents
                .Where(t => t.talentType is TalentType.Weapon or TalentType.Fusion)
                .OrderBy(t=>t.createdAt).ToList();
            
            int i = 0;
            // Weapons beyond the slot count are skipped, and leftover slots get Init(null). With 2
            // weapons and 4 slots, slots 0 and 1 show weapons and slots 2 and 3 are cleared.
            for (; i < allWeapons.Count; i++)
            {
                if (i < weapons.Count)
                    weapons[i].Init(allWeapons[i]);
            }
            
            for (; i < weapons.Count; i++)
                weapons[i].Init(null);
        }
    }
}
