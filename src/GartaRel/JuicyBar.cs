/*
 * Two-layer progress bar animated with DOTween. On each change, the main image and the background
 * image both tween from the previous value to the new one at different speeds, so a strip shows
 * the difference. Values are on a 0–100 scale and the setters divide them by 100 into fillAmount.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel {
  public class JuicyBar {

    private Image mainProgressBar;
    private Image bgProgressBar;

    private float tweenHpProgress;
    private float tweenHpBGProgress;

    private Tweener hpTween;
    private Tweener hpBgTween;
    /// <summary>
    /// -1 means no value has been seen yet. The first SetProgress call only records its value and
    /// starts no tween.
    /// </summary>
    private float lastNormalizedHp = -1;

    public JuicyBar(Image mainProgressBar, Image bgProgressBar, bool filled = true) {
      this.mainProgressBar = mainProgressBar;
      this.bgProgressBar = bgProgressBar;
      if (filled) {
        this.mainProgressBar.fillAmount = 1;
        this.bgProgressBar.fillAmount = 1;
      } else {
        this.mainProgressBar.fillAmount = 0;
        this.bgProgressBar.fillAmount = 0;
      }
    }

    public void SetProgress(float currentNormalizedHp) {
      if (this.lastNormalizedHp < 0) {
        this.lastNormalizedHp = currentNormalizedHp;
      }

      if (!currentNormalizedHp.Equals(this.lastNormalizedHp)) {
        // Both tweens restart from the previously recorded value, not from wherever a running
        // tween had reached.
        this.tweenHpBGProgress = this.tweenHpProgress = this.lastNormalizedHp;
        this.lastNormalizedHp = currentNormalizedHp;

        // Running tweens are killed first so that only one tween writes to each bar.
        if (this.hpTween != null) {
          this.hpTween.Kill();
        }

        if (this.hpBgTween != null) {
          this.hpBgTween.Kill();
        }

        // On a drop, for example 80 to 50, the main bar takes 0.2s and the background takes 0.6s,
        // leaving a trailing strip. On a rise the durations swap, so the background leads.
        this.hpTween = DOTween.To(this.GetHPTween, this.SetHPTween, currentNormalizedHp,
                                  this.tweenHpBGProgress > currentNormalizedHp ? 0.2f : 0.6f);
        this.hpBgTween = DOTween.To(this.GetHPBGTween, this.SetHPBGTween, currentNormalizedHp,
                                    this.tweenHpBGProgress > currentNormalizedHp ? 0.6f : 0.2f);
      }
    }

    private void SetHPTween(float p) {
      this.tweenHpProgress = p;
      // A tweened value of 75 gives a fillAmount of 0.75.
      this.mainProgressBar.fillAmount = this.tweenHpProgress / 100f;
    }

    private float GetHPTween() {
      return this.tweenHpProgress;
    }

    private void SetHPBGTween(float p) {
      this.tweenHpBGProgress = p;
      this.bgProgressBar.fillAmount = this.tweenHpBGProgress / 100f;
    }

    private float GetHPBGTween() {
      return this.tweenHpBGProgress;
    }
  }
}
