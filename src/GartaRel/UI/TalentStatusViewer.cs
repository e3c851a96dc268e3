/*
 * Shows one talent slot on the status screen. Init with a talent stores it, shows its icon and
 * enables the button, while Init with null hides the icon and disables the button. Selecting the
 * button opens the "buff" tooltip at this transform with the stored talent.
 */
using JALMEFEN.UI;
using JALMEFEN.UI.Tooltip;
using TalvoNo;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel.UI
{
    public class TalentStatusViewer : MonoBehaviour
    {
        [SerializeField] private Image icon;
        [SerializeField] private PXButton button;

        private Talent _talent;

        private void Awake()
        {
            button.select.action.AddListener(OnTalentSelected);
        }

        public void Init(Talent talent)
        {
            if (talent == null)
            {
                Clear();
                return;
            }

            _talent = talent;
            icon.enabled = true;
            icon.sprite = _talent.icon;
            button.interactable = true;
        }

        private void Clear()
        {
            button.interactable = false;
            icon.enabled = false;
        }

        private void OnTalentSelected()
        {
            TooltipManager.Instance.Open("buff", (RectTransform)transform);
            TooltipManager.Instance.SendData(_talent);
        }
    }
}
