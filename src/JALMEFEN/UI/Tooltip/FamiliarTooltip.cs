/*
 * Displays a Familiar's name, its level as "LVL n" and an XP bar initialised from
 * CurrentLevelNormalization. Data that is not a Familiar, including null, closes the current
 * tooltip through TooltipManager instead.
 */
using GartaRel.Familiars;
using TMPro;
using UnityEngine;

namespace JALMEFEN.UI.Tooltip
{
    public class FamiliarTooltip : TooltipController
    {
        [SerializeField]
        private TextMeshProUGUI nameTMP;
        [SerializeField]
        private TextMeshProUGUI levelTMP;
        [SerializeField]
        private PXJuicyBar xpBar;
        public override void ReceiveData<T>(T data)
        {
            var familiar = data as Familiar;
            if (familiar == null)
            {
                TooltipManager.Instance.Close();
                return;
            }
            nameTMP.text = familiar.Name;
            xpBar.Init(familiar.CurrentLevelNormalization);
            levelTMP.text = $"LVL {familiar.CurrentLevel}";
        }
    }
}
