/*
 * Shows a Talent's name, the text from TalentSubType and its ToString description. Anything that
 * is not a Talent closes the open tooltip, and the last talent shown is kept in _talent.
 */
using JALMEFEN.Language;
using JALMEFEN.Utility;
using TalvoNo;
using GartaRel;
using AlmeTro.RPG;
using TMPro;
using UnityEngine;

namespace JALMEFEN.UI.Tooltip
{
    public class TalentTooltip : TooltipController
    {
        [SerializeField]
        private TextMeshProUGUI talentName;
        [SerializeField]
        private TextMeshProUGUI talentType;
        [SerializeField]
        private TextMeshProUGUI talentDescription;


        private Talent _talent;

        public override void ReceiveData<T>(T data)
        {
            
            var talent = data as Talent;
            if (talent == null)
            {
                TooltipManager.Instance.Close();
                return;
            }

            _talent = talent;
            talentName.text = _talent.TalentName;
            // Unlike BuffTooltip, this variant also fills a sub-type label.
            talentType.text = _talent.TalentSubType();
            talentDescription.text = _talent.ToString();
        }
    }
}
