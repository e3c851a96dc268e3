/*
 * Shows a Talent's name and its ToString text as a buff tooltip, while data that is not a Talent
 * makes the manager close the open tooltip. Each accepted talent is kept in _talent.
 */
using TalvoNo;
using TMPro;
using UnityEngine;

namespace JALMEFEN.UI.Tooltip
{
    public class BuffTooltip : TooltipController
    {
        [SerializeField]
        private TextMeshProUGUI talentName;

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
            talentDescription.text = _talent.ToString();
        }
    }
}
