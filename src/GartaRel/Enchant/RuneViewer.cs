/*
 * One rune slot of the enchant screen. Awake routes the PXButton events to callbacks that pass the
 * shown talent on to whoever subscribed. Init shows a talent and copies its saved level onto it.
 * Update keeps the equipped marker in line with the save's rune slots every frame, and selecting
 * the button opens the buff tooltip for the talent.
 */
using System;
using System.Linq;
using JALMEFEN.UI;
using JALMEFEN.UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel.Enchant
{
    public class RuneViewer : MonoBehaviour
    {
        [SerializeField]
        private Image icon;
        [SerializeField]
        private GameObject equipped;
        [SerializeField]
        public PXButton button;

        /// <summary>
        /// Subscribers receive the talent last given to Init, which is null before any talent was
        /// shown.
        /// </summary>
        public Action<TalvoNo.Talent> OnActionOne;
        public Action<TalvoNo.Talent> OnPointerClick;
        public Action<TalvoNo.Talent> OnPointerEnter;
        
        private TalvoNo.Talent _talent;

        private void Awake()
        {
            button.actionOne.action.AddListener(ActionOne);
            button.pointerClick.action.AddListener(PointerClick);
            button.pointerEnter.action.AddListener(PointerEnter);
            button.select.action.AddListener(Selected);
        }

        private void Selected()
        {
            // A viewer that never received a talent opens no tooltip.
            if (_talent == null) return;
            TooltipManager.Instance.Open("buff", this.transform as RectTransform);
            TooltipManager.Instance.SendData(_talent);
        }

        private void Update()
        {
            // Shown only while the talent's id is in ScarletSave.runeSlots, so equipping elsewhere
            // updates this marker on the next frame.
            if (_talent != null && equipped != null)
                equipped.SetActive(ScarletSave.Instance.runeSlots.Contains(_talent.id));
        }

        public void Init(TalvoNo.Talent talent)
        {
            if (talent == null)
            {
                Clear();
                return;
            }

            // The chained assignment enables both the button and the icon in one step.
            button.interactable = icon.enabled = true;
            icon.sprite = talent.icon;
            _talent = talent;

            // The saved level is written onto the passed talent object itself, so every holder of
            // that object sees it. A talent with no save entry is reset to level 0. Any exception
            // is logged rather than aborting Init, and the icon and talent stay set.
            try
            {
                if (ScarletSave.Instance != null)
                {
                    var save = ScarletSave.Instance.characterTalents;
                    if (_talent != null && save != null)
                    {
                        if (save.TryGetValue(_talent.id, out TalvoNo.TalentState t))
                            _talent.talentLevel = t.talentLevel;
                        else _talent.talentLevel = 0;
                    }   
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        private void Clear()
        {
            // Only hides the icon and disables the button; _talent keeps its previous value.
            button.interactable = icon.enabled = false;
        }
        
        private void ActionOne() => OnActionOne?.Invoke(_talent);
        private void PointerClick() => OnPointerClick?.Invoke(_talent);
        private void PointerEnter() => OnPointerEnter?.Invoke(_talent);
    }
}
