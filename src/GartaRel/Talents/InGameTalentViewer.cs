/*
 * Shows one talent as an icon on a background picked from its subtype. When the button is
 * selected, it opens the shared "talent" tooltip anchored to this object and hands it the talent.
 * Init must run before the button can be selected, because the handler wired in Awake sends
 * whatever talent is stored at that moment.
 */
using System;
using JALMEFEN.UI.Tooltip;
using TalvoNo;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel.Talents
{
    public class InGameTalentViewer : MonoBehaviour
    {
        [SerializeField] private Sprite faithBg;
        [SerializeField] private Sprite perseveranceBg;
        [SerializeField] private Sprite occultismBg;

        [SerializeField] private Image talentBg;
        [SerializeField] private Image talentIcon;

        [SerializeField] private JALMEFEN.UI.PXButton button;

        [HideInInspector]
        public TalvoNo.Talent talent;
        
        /// <summary>
        /// The handler is subscribed once at startup, and it is selection rather than a click that
        /// opens the tooltip.
        /// </summary>
        private void Awake()
        {
            button.select.action.AddListener(OnTalentSelected);
        }

        /// <summary>
        /// Subtypes map in groups of three onto the three backgrounds. Any other subtype throws, so
        /// a talent outside these nine cannot be shown by this viewer.
        /// </summary>
        public void Init(TalvoNo.Talent t)
        {
            talent = t;
            talentIcon.sprite = talent.icon;
            talentBg.sprite = t.talentSubType switch
            {
                TalentSubtype.Smith => perseveranceBg,
                TalentSubtype.Engineer => perseveranceBg,
                TalentSubtype.Alchemist => perseveranceBg,
                TalentSubtype.Templar => faithBg,
                TalentSubtype.Priest => faithBg,
                TalentSubtype.Paladin => faithBg,
                TalentSubtype.Elementalist => occultismBg,
                TalentSubtype.Necromancer => occultismBg,
                TalentSubtype.Bloodmancer => occultismBg,
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        private void OnTalentSelected()
        {
            TooltipManager.Instance.Open("talent", transform as RectTransform);
            TooltipManager.Instance.SendData(talent);
        }
    }
}
