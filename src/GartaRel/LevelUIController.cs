/*
 * Moves the XP bar each time ScarletLevel reports gained XP.
 */
using JALMEFEN.UI;
using UnityEngine;

namespace GartaRel {
  public class LevelUIController : MonoBehaviour {

    [SerializeField] private PXJuicyBar juicyBar;

    void Start() {
      this.juicyBar.Init(0);
      ScarletLevel.Instance.OnXpGained += OnXpGained;
    }

    private void OnXpGained() {
      // NormalizedXP is divided by 100 before it is passed to the bar.
      this.juicyBar.SetProgress(ScarletLevel.Instance.NormalizedXP / 100f);
    }
  }
}
