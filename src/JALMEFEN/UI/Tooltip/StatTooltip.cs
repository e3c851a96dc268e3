/*
 * Points two PXIntlText labels at localization keys derived from an ExistingStats value. It marks
 * the stat as recommended when it matches the hero's main or secondary scaling stat.
 */
using JALMEFEN.Stats;
using TMPro;
using UnityEngine;
using AlmeTro.RPG;
using static AlmeTro.RPG.TOSRpg;

namespace JALMEFEN.UI.Tooltip
{
    public class StatTooltip : TooltipController
    {
        public PXIntlText statName;
        public PXIntlText statDescription;
        public GameObject recommended;

        private ExistingStats _stat;

        public override void ReceiveData<T>(T data)
        {
            // Values missing from StatName are rejected as well, because StatName supplies the
            // fallback text for both labels.
            if (data is not ExistingStats stat || !StatName.ContainsKey(stat))
            {
                TooltipManager.Instance.Close();
                return;
            }

            _stat = stat;

            // The key is the enum name in lower case, so a member named Armor gives "armor" and
            // "armor-description".
            var key = _stat.ToString().ToLower();
            statName.key = key;
            statName.fallback = StatName[_stat];
            statName.Set();
            statDescription.key = key + "-description";
            statDescription.fallback = StatName[_stat];
            statDescription.Set();

            // The stats that grow with the hero's level are the ones to pick
            var rpg = Hero.Instance != null ? Hero.Instance.GetComponent<TOSRpg>() : null;
            recommended.SetActive(rpg != null && (rpg.mainScale.Stat == _stat || rpg.secondaryScale.Stat == _stat));
        }
    }
}
