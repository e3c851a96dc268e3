using DG.Tweening;
using UnityEngine;

namespace GartaRel
{
    /// <summary>
    /// Simple fade transition class
    /// </summary>
    public class FadeInOut : MonoBehaviour
    {
        /// <summary>
        /// Time in seconds to finish to fade in and trigger callback
        /// </summary>
        public float fadeInTime = 1f;
        
        /// <summary>
        /// Time in seconds to finish to fade out and trigger callback
        /// </summary>
        public float fadeOutTime = 1f;
        
        /// <summary>
        /// Sprite that should be faded
        /// </summary>
        public SpriteRenderer spriteRenderer;

        private void Start()
        {
            // Falls back to the SpriteRenderer on this object when none is assigned.
            if (spriteRenderer == null)
            {
                spriteRenderer = GetComponent<SpriteRenderer>();
            }
        }

        /// <summary>
        /// Triggers fade in
        /// </summary>
        public void FadeIn()
        {
            // Tweens the alpha from its current value to 1 over fadeInTime seconds.
            spriteRenderer.DOFade(1, fadeInTime);
        }

        /// <summary>
        /// Triggers fade out
        /// </summary>
        public void FadeOut()
        {
            // Tweens the alpha from its current value to 0 over fadeOutTime seconds.
            spriteRenderer.DOFade(0, fadeOutTime);
        }

        /// <summary>
        /// Sets the alpha of the sprite to 1
        /// </summary>
        public void Reset()
        {
            // Instant. Only the alpha changes, and RGB is kept.
            var color = spriteRenderer.color;
            color.a = 1;
            spriteRenderer.color = color;
        }
    }
}
