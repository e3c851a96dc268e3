/*
 * Shows a Mastery's localized name, the text returned by its Type method and its ToString
 * description. Data that is not a Mastery closes the open tooltip.
 */
using JALMEFEN.Language;
using JALMEFEN.Utility;
using TalvoNo;
using GartaRel;
using TMPro;
using UnityEngine;

namespace JALMEFEN.UI.Tooltip
{
    public class MasteryTooltip : TooltipController
    {
        [SerializeField]
        private TextMeshProUGUI masteryNameTMP;
        [SerializeField]
        private TextMeshProUGUI typeTMP;
        [SerializeField]
        private TextMeshProUGUI masteryDescriptionTMP;

        private Mastery _mastery;

        public override void ReceiveData<T>(T data)
        {
            var mastery = data as Mastery;
            if (mastery == null)
            {
                TooltipManager.Instance.Close();
                return;
            }
            // The name is looked up by the mastery's intlID, with defaultName passed alongside it.
            masteryNameTMP.text = Intl.Get(mastery.intlID, mastery.defaultName, true);
            typeTMP.text = mastery.Type();
            masteryDescriptionTMP.text = mastery.ToString();
        }
    }
}
