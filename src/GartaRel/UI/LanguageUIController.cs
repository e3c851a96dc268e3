/*
 * Runs the first-launch language picker. After a half-second real-time delay, a language that was
 * already chosen skips the picker. Otherwise this panel opens and each LanguageViewer's click is
 * routed to SelectLanguage. Both paths split the same five language ids from the rest: those go
 * straight to the main menu, and all others open the "font" panel next.
 */
using System.Collections;
using JALMEFEN.Settings;
using JALMEFEN.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GartaRel.UI
{
    public class LanguageUIController : UIController
    {
        [SerializeField] private LanguageViewer[] viewers;
        protected override IEnumerator Start()
        {
            yield return base.Start();
            yield return new WaitForSecondsRealtime(0.5f);
            // A flag value of 1 means a language was already chosen, so the picker panel is never
            // shown.
            if (SettingsController.Data.languageSetted == 1)
            {
                switch (SettingsController.Data.language)
                {
                    case "ja":
                    case "ko":
                    case "zh-CN":
                    case "ru":
                    case "uk":
                        UIManager.Instance.Close();
                        SceneManager.LoadScene("Main Menu");
                        break;
                    default:
                        UIManager.Instance.Open("font");
                        break;
                }
                yield break;
            }
            
            UIManager.Instance.Open(id);
            foreach (var viewer in viewers)
            {
                // Subscribes only on the path where the picker is shown.
                viewer.OnClicked += SelectLanguage;
            }
        }

        private void SelectLanguage(string langID)
        {
            // Marks the choice as made, so later launches take the early branch in Start.
            SettingsController.Data.languageSetted = 1;
            SettingsController.Instance.LanguageSetterOnValueChanged(SettingsController.Instance.LanguageById(langID));
            UIManager.Instance.Close();
            // This id list must match the one in Start. For these languages the menu scene loads
            // after 0.1 seconds through Invoke, following two Close calls.
            if (langID == "ja" || langID == "ko" || langID == "zh-CN" || langID == "ru" || langID == "uk")
            {
                UIManager.Instance.Close();
                Invoke(nameof(Menu), 0.1f);
            }
            else UIManager.Instance.Open("font");
        }

        private void Menu()
        {
            SceneManager.LoadScene("Main Menu");
        }
    }
}
