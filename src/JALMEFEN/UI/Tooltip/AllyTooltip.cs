/*
 * Fills an ally tooltip from an Ally passed to ReceiveData. It shows the localized name and
 * description, the level and current/max health, plus the power stat that matches the ally's
 * damage type, armor, magic armor and move speed. An icon marks physical or magical damage, and
 * any other data closes the open tooltip through TooltipManager.
 */
using System.Globalization;
using JALMEFEN.Stats;
using JALMEFEN.Utility;
using TalvoNo;
using GartaRel;
using GartaRel.UI;
using AlmeTro.RPG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JALMEFEN.UI.Tooltip
{
    public class AllyTooltip : TooltipController
    {
        [SerializeField]
        private TextMeshProUGUI nameText;
        [SerializeField]
        private TextMeshProUGUI descriptionText;
        [SerializeField]
        private TextMeshProUGUI levelText;
        [SerializeField]
        private TextMeshProUGUI hpText;
        [SerializeField]
        private TextMeshProUGUI attackText;
        [SerializeField]
        private TextMeshProUGUI armorText;
        [SerializeField]
        private TextMeshProUGUI magicArmorText;
        [SerializeField]
        private TextMeshProUGUI moveSpeedText;
        [SerializeField]
        private Image damagePowerIcon;
        [SerializeField]
        private Sprite physicalPower;
        [SerializeField]
        private Sprite magicalPower;
        [SerializeField]
        private PXJuicyBar xpJuicyBar;
        public override void ReceiveData<T>(T data)
        {
            // A failed cast, from non-Ally data or null, closes whatever tooltip the manager has
            // open and leaves every field untouched.
            var ally = data as Ally;
            if (ally == null)
            {
                TooltipManager.Instance.Close();
                return;
            }
            
            nameText.text = Language.Intl.Get(ally.intlID, ally.defaultName, true);
            // The description key is the ally's intlID with "-description" appended, so an id of
            // "knight" looks up "knight-description".
            descriptionText.text = Language.Intl.Get(ally.intlID + "-description", ally.defaultDescription, true);
            levelText.text = ally.Level.ToString();

            var stats = ally.stats;
            var health = ally.health;
            // Without stats, the name, description and level are updated but the numeric fields
            // and the icon keep their previous values.
            if (!stats)
                return;
            hpText.text = string.Format("{0}/{1}", health.Attribute.Current, health.Attribute.Max);
            // Physical allies show PhysicalPower and every other damage type shows MagicPower, the
            // same split that picks the icon below.
            attackText.text = stats.GetFloatStat(ally.damageType == JALMEFEN.Skills.HitboxType.Physical ? "PhysicalPower" : "MagicPower")
                .Current.ToString(CultureInfo.CurrentCulture);
            armorText.text =
                stats.GetFloatStat("Armor").Current.ToString(CultureInfo.CurrentCulture);
            magicArmorText.text =
                stats.GetFloatStat("MagicArmor").Current.ToString(CultureInfo.CurrentCulture);
            moveSpeedText.text =
                stats.GetFloatStat("MoveSpeed").Current.ToString(CultureInfo.CurrentCulture);
            damagePowerIcon.sprite = ally.damageType == JALMEFEN.Skills.HitboxType.Physical ? physicalPower : magicalPower;
        }
    }
}
