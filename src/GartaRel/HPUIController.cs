/*
 * Hero health panel. Start fills in the portrait and name once, sets up both bars and subscribes
 * to the hero's health-change event. After that, the bars and texts refresh only when that event
 * fires.
 */
using JALMEFEN.UI;
using AlmeTro;
using AlmeTro.RPG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel {
  public class HPUIController : MonoBehaviour {
    [SerializeField] private Image heroImage;
    [SerializeField] private TextMeshProUGUI levelText, hpText, heroNameText;
    [SerializeField] private PXJuicyBar hpJuicyBar;
    [SerializeField] private PXJuicyBar shellJuicyBar;
    private void Start() {
      this.hpJuicyBar.Init(100);
      this.shellJuicyBar.Init(0);
      this.heroImage.sprite = Hero.Instance.heroPortrait;
      this.heroNameText.text = Hero.Instance.heroName;
      Hero.Instance.Health.OnHealthChangeNoValues += this.OnHealthChange;
    }

    private void OnHealthChange() {
      // Current / Max gives the fraction passed to the bar; for example, 30 of 120 gives 0.25.
      this.hpJuicyBar.SetProgress(Hero.Instance.Health.Attribute.Current / Hero.Instance.Health.Attribute.Max);
      this.shellJuicyBar.SetProgress(Hero.Instance.Health.NormalizedShell);
      // The HP colour is turned into a hex RGB string inside a TextMeshPro rich-text colour tag
      // around the current/max values.
      this.hpText.text = $"HP <color=#{ColorUtility.ToHtmlStringRGB(GameManager.Instance.colorSet.hp)}>{Hero.Instance.Health.Attribute.Current}/{Hero.Instance.Health.Attribute.Max}";
      // The level text is refreshed only here, so it updates only when health changes.
      this.levelText.text = $"{ScarletLevel.Instance.current}";
    }
  }
}
