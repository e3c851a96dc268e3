/*
 * Drives the tier-based talent screen, which has an offensive and a defensive column, each with
 * talent viewers and five tier unlock buttons. After the base Start finishes and
 * MenuUIController.Instance exists, Init sets up the tier buttons, loads talents into the viewers,
 * fills saved selections and shows the first offensive talent. Viewers call back through the
 * static Instance to preview, select or level up a talent. Unlocking a tier spends nightshard,
 * leveling spends gold, and both change ScarletSave.
 */
using System.Collections.Generic;
using System.Globalization;
using JALMEFEN.Audio;
using AlmeTro.RPG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel.Talents
{
    /// <summary>
    /// Holds the widgets of one tier's unlock slot; the controller indexes five of these per
    /// column, tiers 0 to 4.
    /// </summary>
    [System.Serializable]
    public class TierViewer {
        public JALMEFEN.UI.PXButton unlockButton;
        public TextMeshProUGUI priceText;
        public GameObject demoLock;
    }
    
    public class TalentUIController : JALMEFEN.UI.UIController
    {
        public static TalentUIController Instance;
        
        public Image talentIcon;
        public TextMeshProUGUI talentName;
        public TextMeshProUGUI talentDescription;
        
        public TextMeshProUGUI cost;
        
        public List<TalentViewer> offensiveTalents;
        public List<TalentViewer> defensiveTalents;
        
        
        public List<TierViewer> offensiveTier;
        public List<TierViewer> defensiveTier;

        private TalentsDatabase Database => TalentsDatabase.Instance;
        
        private void Awake() {
            Instance = this;
        }

        protected override System.Collections.IEnumerator Start() {
            yield return base.Start();
            
            yield return new WaitUntil(() => MenuUIController.Instance != null);
            Init();
        }

        private void Init() {
            InitTiers();
            InitTalents();
            UpdateSelected();
            Show(TalentsDatabase.Instance.offensive[0].talent);
        }
        
        private void InitTiers() {
            //unlock offensive
            int index = 0;

            // Tiers up to the saved tier, capped at 1 in the demo and 4 otherwise, are already
            // open and lose their button. With saved tier 2, buttons 0 to 2 are hidden and tiers 3
            // and 4 stay buyable. In the demo, 0 and 1 are hidden and 2 to 4 are locked.
            while (index <= Mathf.Clamp(TalentsDatabase.OffensiveTier, 0, Demo ? 1 : 4)) {
                offensiveTier[index].unlockButton.gameObject.SetActive(false);
                index++;
            }

            for (; index <= 4; index++) {
                // The loop index is copied so each listener unlocks its own tier rather than the
                // index's final value.
                var closure = index;
                offensiveTier[index].unlockButton.pointerClick.action.AddListener(() => UnlockTier(closure, true));
                // Each label shows the tierPrice curve at that tier index, rounded to a whole
                // number.
                offensiveTier[index].priceText.text = 
                    Database.tierPrice.Evaluate(index).ToString("0", CultureInfo.CurrentCulture);

                if (Demo) {
                    offensiveTier[index].demoLock.SetActive(true);
                    offensiveTier[index].unlockButton.interactable = false;
                }
            }
            
            //unlock defensive
            index = 0;

            while (index <= Mathf.Clamp(TalentsDatabase.DefensiveTier, 0, Demo ? 1 : 4)) {
                defensiveTier[index].unlockButton.gameObject.SetActive(false);
                index++;
            }

            for (; index <= 4; index++) {
                var closure = index;
                defensiveTier[index].unlockButton.pointerClick.action.AddListener(() => UnlockTier(closure, false));
                defensiveTier[index].priceText.text = 
                    Database.tierPrice.Evaluate(index).ToString("0", CultureInfo.CurrentCulture);

                if (Demo) {
                    defensiveTier[index].demoLock.SetActive(true);
                    defensiveTier[index].unlockButton.interactable = false;
                }
            }
        }

        /// <summary>
        /// Viewers pair with database entries by position, so each database list needs at least as
        /// many entries as its viewer list.
        /// </summary>
        private void InitTalents() {
            for (var index = 0; index < offensiveTalents.Count; index++) {
                offensiveTalents[index].Init(Database.offensive[index]);
            }
            
            for (var index = 0; index < defensiveTalents.Count; index++) {
                defensiveTalents[index].Init(Database.defensive[index]);
            }
        }

        public void UpdateSelected() {
            for (var index = 0; index < offensiveTalents.Count; index++) {
                var viewer = offensiveTalents[index];
                var ts = viewer.set;

                // Tiers above the unlocked one get no selection and keep their current look.
                if (ts.tier > TalentsDatabase.OffensiveTier) continue;

                var state = ScarletSave.Instance.offensiveTierSelection[ts.tier];

                // An empty or missing saved choice is filled with this viewer's talent, so the
                // first viewer checked in an unselected tier becomes its default.
                if (state == "" || state == null) {
                    ScarletSave.Instance.SelectTalent(ts.talent.id, ts.isOffensive, ts.tier, true);
                    state = ts.talent.id;
                }
                
                viewer.SetSelected(state.Equals(ts.talent.id));
            }

            for (var index = 0; index < defensiveTalents.Count; index++) {
                var viewer = defensiveTalents[index];
                var ts = viewer.set;

                if (ts.tier > TalentsDatabase.DefensiveTier) continue;

                var state = ScarletSave.Instance.defensiveTierSelection[ts.tier];
                
                if (state == "" || state == null) {
                    ScarletSave.Instance.SelectTalent(ts.talent.id, ts.isOffensive, ts.tier, true);
                    state = ts.talent.id;
                }
                
                viewer.SetSelected(state.Equals(ts.talent.id));
            }
        }

        private void UnlockTier(int tier, bool isOffensive) {
            int price = (int) TalentsDatabase.Instance.tierPrice.Evaluate(tier);
            int saveTier = isOffensive ? TalentsDatabase.OffensiveTier : TalentsDatabase.DefensiveTier;
            
            //double check that can be unlocked
            if (tier - 1 != saveTier || ScarletSave.Instance.nightshard < price) {
                AudioManager.Play("error");
                return;
            }
            
            AudioManager.Play("unlock-tier");
            ScarletSave.Instance.nightshard -= price;
            
            (isOffensive ? offensiveTier : defensiveTier)[tier].unlockButton.gameObject.SetActive(false);
            
            if (isOffensive) {
                ScarletSave.Instance.currentTalentOffensiveTier = tier;
            }
            else {
                ScarletSave.Instance.currentTalentDefensiveTier = tier;
            }
            
            UpdateSelected();
        }
        

        public void Show(TalvoNo.Talent talent) {
            talentIcon.sprite = talent.icon;
            talentName.text = talent.TalentName;
            // Below the level cap of 4, the cost is the talentPrice curve at the next level, shown
            // with up to one decimal; at level 4 it shows "--".
            cost.text = talent.talentLevel < 4 ? 
                Database.talentPrice.Evaluate(talent.talentLevel + 1).ToString("0.#", CultureInfo.CurrentCulture) : "--";
            talentDescription.text = talent.ToString();
        }

        public void SelectTalent(TierTalentSet set) {
            ScarletSave.Instance.SelectTalent(set.talent.id, set.isOffensive, set.tier, true);
            AudioManager.Play("click");
            UpdateSelected();
        }

        public void LevelUpTalent(TierTalentSet set) {
           
            //get cost
            var cost = (int) Database.talentPrice.Evaluate(set.talent.talentLevel + 1);
            
            // Too little gold or a talent already at level 4 plays the error sound and changes
            // nothing.
            if (ScarletSave.Instance.gold < cost || set.talent.talentLevel >= 4) {
                AudioManager.Play("error");
                return;
            }
            
            set.talent.talentLevel++;
            ScarletSave.Instance.gold -= cost;
            AudioManager.Play(set.talent.talentLevel == 4 ? "talent-upgrade-max" : "talent-upgrade");

            // The raised level is written back through RegisterTalent, and then the preview
            // refreshes to show the new cost.
            ScarletSave.Instance.RegisterTalent(set.talent.GetState(), set.isOffensive, false, false);
            Show(set.talent);
        }
    }
}
