/*
 * One stat perk row bought with gold. It reads the owned level from the save's perk states, then
 * shows the rank, the bonus from the stat's curve on the PowerUpUIController and the next price.
 * It hides the button at level 5. A click checks the cap and the gold, hands the purchase to the
 * controller's StatClickBehaviour and redraws through Init. Pointer enter opens the "stat" tooltip
 * for this stat.
 */
using System.Collections.Generic;
using System.Globalization;
using GartaRel.UI;
using JALMEFEN.Utility;
using JALMEFEN.Language;
using JALMEFEN.UI.Tooltip;
using AlmeTro.RPG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using JALMEFEN.Audio;
using JALMEFEN.UI;


namespace GartaRel.UI.PowerUp
{
    public class StatUpgradeViewer : MonoBehaviour
    {
        public TOSRpg.ExistingStats stat;
        public TextMeshProUGUI rankTmp;
        public TextMeshProUGUI priceTmp;
        public Image rankImage;
        public PXButton upgradeButton;
        public List<Sprite> rankSprites;
        /// <summary>
        /// Owned level from 0 to 5; it is also the index into rankSprites, so that list needs six
        /// entries.
        /// </summary>
        private int _level;

        private PowerUpUIController Controller => PowerUpUIController.Instance;
        
        private void Awake()
        {
            upgradeButton.pointerClick.action.AddListener(ClickBehaviour);
            upgradeButton.pointerEnter.action.AddListener(PointerEnterBehaviour);
        }

        private void PointerEnterBehaviour()
        {
            TooltipManager.Instance.Open("stat", (RectTransform)transform);
            TooltipManager.Instance.SendData(stat);
        }

        private void Start()
        {
            Init();
        }

        private void Init()
        {
            // When the save has no PerkState for the stat, _level keeps its current value, which
            // is 0 before any purchase.
            if (ScarletSave.Instance.PerkStates.TryGetValue(stat, out PerkState s))
                _level = s.amount;

            // Unit suffix appended to the bonus; stats without a case here, such as MagicArmor,
            // fall to the default "%".
            string str = stat switch
            {
                TOSRpg.ExistingStats.HP => "",
                TOSRpg.ExistingStats.HPRegen => "p/sec",
                TOSRpg.ExistingStats.Armor => "%", 
                TOSRpg.ExistingStats.MoveSpeed => "",
                TOSRpg.ExistingStats.PhysicalPower => "%",
                TOSRpg.ExistingStats.AttackSpeed => "%",
                TOSRpg.ExistingStats.CriticalChance => "%",
                TOSRpg.ExistingStats.CriticalDamage => "%", 
                TOSRpg.ExistingStats.SpellAcceleration => "%", 
                TOSRpg.ExistingStats.Gathering => "%",
                TOSRpg.ExistingStats.Luck => "%",
                _ => "%"
            }; 
            
            // Any stat without its own case, Greed included, uses the greed curve.
            AnimationCurve curve = stat switch
            {
                TOSRpg.ExistingStats.HP => Controller.hp,
                TOSRpg.ExistingStats.HPRegen => Controller.hpRegen,
                TOSRpg.ExistingStats.Armor => Controller.armor,
                TOSRpg.ExistingStats.MagicArmor => Controller.magicArmor,
                TOSRpg.ExistingStats.MoveSpeed => Controller.moveSpeed,
                TOSRpg.ExistingStats.PhysicalPower => Controller.physicalPower,
                TOSRpg.ExistingStats.MagicPower => Controller.magicPower,
                TOSRpg.ExistingStats.AttackSpeed => Controller.attackSpeed,
                TOSRpg.ExistingStats.CriticalChance => Controller.criticalChance,
                TOSRpg.ExistingStats.CriticalDamage => Controller.criticalDamage, 
                TOSRpg.ExistingStats.SpellAcceleration => Controller.cooldownReduction, 
                TOSRpg.ExistingStats.Gathering => Controller.gatheringRange,
                TOSRpg.ExistingStats.Luck => Controller.luck,
                _ => Controller.greed
            };
            
            rankImage.sprite = rankSprites[_level];
            // Price of the next level, read at the level owned now.
            priceTmp.text = Controller.statPrices.Evaluate(_level).ToString(CultureInfo.CurrentCulture);
            // At level 2, for example, this shows the localized rank word, RomanConverter[2], and
            // "+" followed by curve.Evaluate(2) formatted "0.#" with the suffix. Level 0 shows no
            // rank text.
            rankTmp.text = _level > 0
                ? $"{Intl.Get("rank", "Rank")} {PXUtility.RomanConverter[_level]} " +
                  $"<color=#2BD007>+{curve.Evaluate(_level):0.#}{str}"
                : "";

            if (_level >= 5)
                upgradeButton.gameObject.SetActive(false);
        }
        
        private void ClickBehaviour()
        {
            // This is the same price Init shows: StatClickBehaviour charges Evaluate(level - 1),
            // and with _level + 1 passed in that is Evaluate(_level).
            if (_level >= 5 || (ScarletSave.Instance.gold < Controller.statPrices.Evaluate(_level)))
            {
                AudioManager.Play("error");
                return;
            }

            Controller.StatClickBehaviour(stat, _level + 1);
            // Redraws from the save, which picks up the new level.
            Init();
        }
    }
}
