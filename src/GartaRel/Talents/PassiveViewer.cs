/*
 * Shows one passive-talent slot and passes its select, click and first-action button events on as
 * the slot's talent. Init with null greys out and locks the slot. Init with a talent copies the
 * saved level for that id from the character save into the talent, then shows its icon as
 * unselected. Update picks the level badge again every frame, so it follows the button's selected
 * state.
 */
using System;
using System.Collections.Generic;
using JALMEFEN.UI;
using AlmeTro;
using TalvoNo;
using GartaRel.Allies.Mission;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel.Talents
{
    public class PassiveViewer : MonoBehaviour
    {
        [SerializeField] private Sprite normal;
        [SerializeField] private Sprite equipped;
        [SerializeField] private Sprite blocked;
    
        [SerializeField] private List<Sprite> levelSprites;
        [SerializeField] private List<Sprite> levelSpritesSelected;
      
        [SerializeField] private Image bg;
        [SerializeField] private Image icon;
        [SerializeField] private Image level;
        [SerializeField] private CanvasGroup fade;
      
        [SerializeField] private PXButton button;
        [SerializeField] public Talent talent;

        /// <summary>
        /// Looked up by talent id from the current character save each time Init runs.
        /// </summary>
        private Dictionary<string, TalentState> Dictionary => ScarletSave.Instance.characterTalents;

        public event Action<Talent> OnSelect;
        public event Action<Talent> OnClick;
        public event Action<Talent> OnActionOne;

        private void Awake()
        {
            button.select.action.AddListener(SelectBehaviour);
            button.pointerClick.action.AddListener(ClickBehaviour);
            button.actionOne.action.AddListener(ActionBehaviour);
        }

        public void Init(Talent t)
        {
            talent = t;

            if (talent == null)
            {
                fade.alpha = 0.2f;
                button.interactable = false;
                // No level badge is set here, because SetLevelSprite does nothing when the talent
                // is null.
                icon.sprite = blocked;
                return;
            }
            
            // The saved level overwrites talentLevel on the shared talent object; a talent with no
            // save entry is set to 0.
            talent.talentLevel = Dictionary.TryGetValue(talent.id, out var state) ? state.talentLevel : 0;

            fade.alpha = 1;
            button.interactable = true;
            icon.sprite = talent.icon;
            SetLevelSprite();
            // Called last, so the slot ends unselected with 0.6 alpha instead of the 1 set above.
            SetSelected(false);
        }
        
        public void SetSelected(bool state)
        {
            bg.sprite = state ? equipped : normal;
            // A selected slot is fully opaque; an unselected one is dimmed to 0.6.
            fade.alpha = state ? 1 : 0.6f;
        }

        private void ClickBehaviour()
        {
            OnClick?.Invoke(talent);
        }

        private void ActionBehaviour()
        {
            OnActionOne?.Invoke(talent);
        }

        private void SelectBehaviour()
        {
            OnSelect?.Invoke(talent);
        }

        private void Update()
        {
            SetLevelSprite();
        }

        private void SetLevelSprite()
        {
            var listSprite = button.IsSelected ? levelSpritesSelected : levelSprites;
            // The sprite lists are read at talentLevel + 1, so a level-3 talent uses entry 4.
            if (level != null && talent != null) level.sprite = listSprite[talent.talentLevel + 1];
        }
    }
}
