/*
 * Fills one row of a gameplay statistics list by choosing a color pair and a rate suffix from the
 * stats type, writing a localized label and a total-plus-rate value string, and animating a fill
 * bar toward the given percentage. Init is the only entry point and uses the serialized text and
 * image references, so they must be assigned first. If the localized label comes back empty, the
 * row destroys its own GameObject instead of displaying.
 */
using System;
using DG.Tweening;
using JALMEFEN.Language;
using JALMEFEN.Utility;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
using TweenSettingsExtensions = DG.Tweening.TweenSettingsExtensions;
using UnityEngine.UI;

namespace GartaRel
{
    public class GameplayStatsViewer : MonoBehaviour
    {
        public Color damageColor;

        public Color healingColor;

        public Color protectionColor;

        public Color damageBGColor;

        public Color healingBGColor;

        public Color protectionBGColor;

        public TextMeshProUGUI id;
        
        public TextMeshProUGUI value;
        
        public Image bar;
        
        public Image bgBar;
        
        /// <summary>
        /// percentage goes straight to DOFillAmount, so it is meant to be in the 0 to 1 fill range;
        /// damage is the total shown first and dps the per-second rate shown in parentheses.
        /// </summary>
        public void Init(string itemId, float damage, float percentage, float dps, GameplayStatsType type)
        {
            var color = new Color();
            var bgColor = new Color();
            var s = String.Empty;

            switch (type)
            {
                case GameplayStatsType.Damage:
                    color = damageColor;
                    bgColor = damageBGColor;
                    s = "DPS";
                    break;
                case GameplayStatsType.Healing:
                    color = healingColor;
                    bgColor = healingBGColor;
                    s = "HPS";
                    break;
                // Any type other than Damage or Healing is shown with the protection colors and
                // the SPS suffix.
                default:
                    color = protectionColor;
                    bgColor = protectionBGColor;
                    s = "SPS";
                    break;
            }

            // The lowercased id is the lookup key, and the unchanged id is passed as the second
            // argument.
            id.text = Intl.Get(itemId.ToLower(), itemId);
            if (string.IsNullOrEmpty(id.text))
            {
                Destroy(gameObject);
                return;
            }

            value.color = color;
            // The total is wrapped in a fixed color tag, so only the rate part takes the color set
            // on value just above.
            value.text = $"<color=#E1C8A7>{damage.FloatToRpgString()}</color>";
            value.text += $" ({dps.FloatToRpgString()} {s})";
            // SetUpdate(true) runs the two-second fill tween independent of Time.timeScale, so it
            // still animates while the game is paused.
            TweenSettingsExtensions.SetUpdate(bar.DOFillAmount(percentage, 2f).SetEase(Ease.OutCubic), true);
            bar.color = color;
            bgBar.color = bgColor;
        }
    }
}
