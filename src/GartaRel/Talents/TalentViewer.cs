/*
 * Shows one talent slot in a tier column and forwards hover, click and the secondary action to
 * TalentUIController, which previews, selects or levels up the talent. Init loads the saved level
 * into the shared talent object. The level sprite is recomputed every frame, so it follows both
 * selection and level changes.
 */
using System.Collections.Generic;
using JALMEFEN.Audio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel.Talents
{
    public class TalentViewer : MonoBehaviour
    {
        public Image bg, icon, level;
        public CanvasGroup fade;
        
        public JALMEFEN.UI.PXButton button;
        
        public Sprite normal, equipped;

        public List<Sprite> levelSprites;
        public List<Sprite> levelSpritesSelected;
        
        public TierTalentSet set;

        private bool Unlocked => set.tier <= (set.isOffensive ? 
            TalentsDatabase.OffensiveTier : TalentsDatabase.DefensiveTier);

        private Dictionary<string, TalvoNo.TalentState> Dictionary => (set.isOffensive ? 
            ScarletSave.Instance.offensiveTalents : ScarletSave.Instance.defensiveTalents);

        private void Awake()
        {
            button.pointerEnter.action.AddListener(HoverBehaviour);
            button.pointerClick.action.AddListener(ClickBehaviour);
            button.actionOne.action.AddListener(ActionBehaviour);
        }
        
        private void Update()
        {
            level.sprite = GetLevelSprite();
        }
        
        public void Init(TierTalentSet ts) {
            set = ts;
            // A talent with no saved state starts at level 0. The value is written onto the talent
            // itself, which the controller later reads and raises.
            set.talent.talentLevel = Dictionary.ContainsKey(set.talent.id) ? Dictionary[set.talent.id].talentLevel : 0;
            
            icon.sprite = set.talent.icon;
            level.sprite = GetLevelSprite();
        }

        public void SetSelected(bool state)
        {
            bg.sprite = state ? equipped : normal;
            // Unselected slots are dimmed to 40% opacity.
            fade.alpha = state ? 1f : 0.4f;
        }
        
        private void ClickBehaviour()
        {
            TalentUIController.Instance.SelectTalent(set);
        }
        
        private void ActionBehaviour()
        {
            TalentUIController.Instance.LevelUpTalent(set);
        }
        
        private void HoverBehaviour()
        {
            TalentUIController.Instance.Show(set.talent);
        }

        private Sprite GetLevelSprite() {
            // Locked slots use sprite 0 and unlocked ones use level + 1, so level 0 maps to 1 and
            // level 4 to 5, and each list needs six sprites.
            return (button.IsSelected ? levelSpritesSelected : levelSprites)[Unlocked ? set.talent.talentLevel + 1 : 0];
        }
    }
}
