/*
 * Two-layer progress bar animated with DOTween. The main fill and an optional background fill
 * tween to the same target at different speeds, so the gap between them shows the latest change.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace JALMEFEN.UI
{
    public class PXJuicyBar : MonoBehaviour
    {
        [SerializeField] private Image mainProgressBar;
        [SerializeField] private Image bgProgressBar;

        /// <summary>
        /// Starts outside 0..1 so the first SetProgress call always animates.
        /// </summary>
        private float _lastBuffer = -1;
        private Tween _mainTween;
        private Tween _bgTween;
        
        public void Init(float startProgress = 0f)
        {
            mainProgressBar.fillAmount = startProgress;
            if (bgProgressBar != null)
            {
                bgProgressBar.fillAmount = startProgress;
            }
        }
        
        public void SetProgress(float normalized)
        {
            normalized = Mathf.Clamp(normalized, 0, 1);

            // Changes of 0.01 or less after clamping are ignored.
            if (System.Math.Abs(_lastBuffer - normalized) > 0.01f)
            {
                var decreasing = _lastBuffer > normalized;
                _lastBuffer = normalized;
                // Kills running tweens so that two tweens never drive the same fillAmount.
                _mainTween?.Kill();
                _bgTween?.Kill();
                
                // When decreasing, the main bar drops in 0.2 s while the background trails over
                // 0.6 s. When increasing, the background leads in 0.2 s and the main bar follows
                // in 0.6 s.
                _mainTween = mainProgressBar.DOFillAmount(normalized, decreasing ? .2f : .6f);
                
                if (bgProgressBar != null)
                {
                    _bgTween = bgProgressBar.DOFillAmount(normalized, decreasing ? .6f : .2f);
                }
            }
        }
    }
}
