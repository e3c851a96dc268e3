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
    }
}
