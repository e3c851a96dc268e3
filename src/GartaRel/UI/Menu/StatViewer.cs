/*
 * Shows one hero stat as text and opens the stat tooltip on hover. SetStatValue chooses one of
 * three formats: current/max health when isHp is set, current/max ally count for the summon and
 * sentry limits, and otherwise the stat's current value followed by a unit suffix.
 */
using System.Globalization;
using JALMEFEN.UI;
using JALMEFEN.UI.Tooltip;
using AlmeTro.RPG;
using TMPro;
using UnityEngine;
using static AlmeTro.RPG.TOSRpg;

namespace GartaRel.UI.Menu
{
    public class StatViewer : MonoBehaviour
    {
        public TextMeshProUGUI tmp;
        public PXButton button;
        public bool isHp;

        public ExistingStats stat;

        private void Awake() =>
            button.pointerEnter.action.AddListener(OnPointerEnter);

        private void OnPointerEnter()
        {
            TooltipManager.Instance.Open("stat", transform as RectTransform);
            TooltipManager.Instance.SendData(stat);
        }

        public void SetStatValue()
        {
            // Health is read even when isHp is false.
            var hp = Hero.Instance.Health.Attribute.CurrentInt;
            var max = Mathf.FloorToInt(Hero.Instance.Health.Attribute.Max);

            // Flat stats get no suffix, Gathering gets metres, HPRegen gets a per-second suffix,
            // and every other stat is shown as a percentage.
            var measure = stat switch
            {
                ExistingStats.MoveSpeed => "",
                ExistingStats.HP => "",
                ExistingStats.Faith => "",
                ExistingStats.Perseverance => "",
                ExistingStats.Occultism => "",
                ExistingStats.SummonLimit => "",
                ExistingStats.SentryLimit => "",
                ExistingStats.Gathering => "m",
                ExistingStats.HPRegen => " p/sec",
                _ => "%"
            };

            var isMinion = stat is ExistingStats.SummonLimit or ExistingStats.SentryLimit;
            // Ally counts are fetched for every stat, using sentries whenever the stat is not
            // SummonLimit, but they are shown only for the two limit stats.
            var current = ScarletSummonManager.Instance.CurrentSize(stat == ExistingStats.SummonLimit ? AllyType.Minion : AllyType.Sentries);
            var maxSize = ScarletSummonManager.Instance.MaxSize(stat == ExistingStats.SummonLimit ? AllyType.Minion : AllyType.Sentries);

            tmp.text = isHp
                ? $"{hp}/{max}"
                : isMinion
                    ? $"{current.Current}/{maxSize.Current}{measure}"
                    : Hero.Instance.Stats.GetFloatStat(StatDict[stat]).Current.ToString("0.#", CultureInfo.CurrentCulture) + measure;
        }

    }
}
