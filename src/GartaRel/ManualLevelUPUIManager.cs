/*
 * Each frame, shows the container and sets the text to ScarletLevel's points only while the
 * autoLevel setting is 0, a ScarletLevel exists and it has more than zero points; otherwise the
 * container is hidden.
 */
using JALMEFEN.Settings;
using TMPro;
using UnityEngine;

namespace GartaRel
{
    public class ManualLevelUPUIManager : MonoBehaviour
    {
        public Transform container;
        public TextMeshProUGUI text;


        private void Update()
        {
            HandleUI();
        }

        private void HandleUI()
        {
            if (SettingsController.Data.autoLevel == 0)
            {
                if (ScarletLevel.Instance != null)
                {
                    container.gameObject.SetActive(ScarletLevel.Instance.points > 0);
                    // The text is written even at zero points, while the container is hidden.
                    text.text = ScarletLevel.Instance.points.ToString();
                }
                else
                {
                    container.gameObject.SetActive(false);
                }
            }
            else
            {
                container.gameObject.SetActive(false);
            }
        }
    }
}
