/*
 * One weapon slot that shows a talent's background, icon and level, plus a cooldown overlay
 * refreshed every frame. Init fills the slot, clears it for a null talent, or clears it and marks
 * it corrupted when its position is past the hero's weapon limit. SetCooldown picks which timer to
 * show from the talent's first SkillNonRegular action.
 */
using System.Linq;
using JALMEFEN.Audio;
using JALMEFEN.UI;
using JALMEFEN.UI.Tooltip;
using TalvoNo;
using AlmeTro.RPG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel.UI
{
    public class WeaponViewer : MonoBehaviour
    {
        public Sprite normalBg;
        public Sprite fusionBg;
        public Sprite corruptedBg;
        public Sprite[] levelSprites;
        public Image bg;
        public Image icon;
        public CanvasGroup iconFade;
        public Image level;
        public Image cooldownImage;
        public TextMeshProUGUI cooldownText;
        public PXButton button;

        private Talent _talent;
        private SkillNonRegular _skill;
        /// <summary>
        /// Off for cleared slots, which stops Update from touching the cooldown overlay.
        /// </summary>
        private bool _useCooldown;
        
        private void Start()
        {
            button.pointerEnter.action.AddListener(PointerEnterBehaviour);
        }

        private void PointerEnterBehaviour()
        {
            if (_talent == null)
                return;
            TooltipManager.Instance.Open("weapon", (RectTransform)transform);
            TooltipManager.Instance.SendData(_talent);
        }
        
        public void Init(Talent talent, bool useCooldown = true)
        {
            // The sibling index is the slot position: with maxWeapons 3, slots at index 3 and up
            // are corrupted. Clear runs first, and the corrupted sprite then overrides its normal
            // background.
            if (Shuffler.Instance.maxWeapons - 1 < transform.GetSiblingIndex())
            {
                Clear();
                bg.sprite = corruptedBg;
                return;
            }
            if (talent == null)
            {
                Clear();
                return;
            }

            _talent = talent;
            // Null when the talent has no SkillNonRegular action, which makes SetCooldown fall
            // back to the talent's interval timer.
            _skill = talent.actions.FirstOrDefault(a => a is SkillNonRegular) as SkillNonRegular;
            _useCooldown = useCooldown;
            button.interactable = true;
            bg.sprite = talent.talentType == TalentType.Fusion ? fusionBg : normalBg;
            icon.sprite = talent.icon;
            iconFade.alpha = 1;
            level.gameObject.SetActive(true);
            // levelSprites is indexed by the talent level directly.
            level.sprite = levelSprites[talent.talentLevel];
            SetCooldown();
        }

        private void Update() => SetCooldown();
        private void SetCooldown()
        {
            if (!_useCooldown)
                return;

            // Without a skill, the talent's own interval timer drives the overlay.
            if (_skill == null)
            {
                // Countdown is clamped to 0..1 for the fill; a stopped timer gives an empty fill
                // and no text.
                cooldownImage.fillAmount = _talent.intervalTimer.IsRunning
                    ? Mathf.Clamp01(_talent.intervalTimer.Countdown)
                    : 0;
                cooldownText.text = _talent.intervalTimer.IsRunning ? _talent.intervalTimer.TimeText : "";
            }
            else
            {
                // Skills cast on the player's basic attack follow the controller's attack timer
                // instead of their own cooldown.
                if (_skill.castOnPlayerBasicAttack)
                {
                    cooldownImage.fillAmount = ScarletController.Instance.AttackTimer.IsRunning
                        ? Mathf.Clamp01(ScarletController.Instance.AttackTimer.Countdown)
                        : 0;
                    cooldownText.text = ScarletController.Instance.AttackTimer.IsRunning
                        ? ScarletController.Instance.AttackTimer.TimeText
                        : "";
                }
                else
                {
                    cooldownImage.fillAmount = _skill.cooldownTimerHandler.IsRunning
                        ? Mathf.Clamp01(_skill.cooldownTimerHandler.Countdown)
                        : 0;
                    cooldownText.text = _skill.cooldownTimerHandler.IsRunning
                        ? _skill.cooldownTimerHandler.TimeText
                        : "";
                }
            }
        }

        public void Clear()
        {
            _skill = null;
            _useCooldown = false;
            button.interactable = false;
            bg.sprite = normalBg;
            icon.sprite = null;
            iconFade.alpha = 0;
            level.gameObject.SetActive(false);
            // Leaves the level sprite at index 0 while the level image is hidden.
            level.sprite = levelSprites[0];
            cooldownImage.fillAmount = 0;
            cooldownText.text = "";
        }
    }
}
