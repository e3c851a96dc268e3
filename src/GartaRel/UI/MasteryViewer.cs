/*
 * Shows one mastery as a selectable icon whose background comes from the three-way grouping of its
 * subtype. Selecting it opens the "mastery" tooltip anchored to this object and hands the tooltip
 * the stored mastery.
 */
using System;
using JALMEFEN.Audio;
using JALMEFEN.UI;
using JALMEFEN.UI.Tooltip;
using TalvoNo;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace GartaRel.UI
{
    public class MasteryViewer : MonoBehaviour
    {
        [SerializeField] private Sprite faithBg;
        [SerializeField] private Sprite perseveranceBg;
        [SerializeField] private Sprite occultismBg;
        [SerializeField] private Image masteryBg;
        [SerializeField] private Image masteryIcon;
        [SerializeField] private PXButton button;

        private Mastery _mastery;

        private void Awake()
        {
            // The listener is attached in Awake, so it is already in place before Init runs.
            button.select.action.AddListener(OnMasterySelected);
        }

        public void Init(Mastery mastery)
        {
            _mastery = mastery;
            masteryIcon.sprite = mastery.icon;
            // Smith, Engineer and Alchemist use the perseverance background; Templar, Paladin and
            // Priest use faith; Elementalist, Bloodmancer and Necromancer use occultism. Any other
            // subtype throws.
            masteryBg.sprite = mastery.type switch
            {
                TalentSubtype.Smith or TalentSubtype.Engineer or TalentSubtype.Alchemist => perseveranceBg,
                TalentSubtype.Templar or TalentSubtype.Paladin or TalentSubtype.Priest => faithBg,
                TalentSubtype.Elementalist or TalentSubtype.Bloodmancer or TalentSubtype.Necromancer => occultismBg,
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        private void OnMasterySelected()
        {
            // The tooltip is opened first and then given the mastery stored by Init.
            TooltipManager.Instance.Open("mastery", (RectTransform) transform);
            TooltipManager.Instance.SendData(_mastery);
        }
    }
}
