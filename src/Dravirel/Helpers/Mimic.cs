using UnityEngine;

namespace Dravirel.Helpers
{
    /// <summary>
    /// This mimic is different from the MobMimic because it does not access settings and its set by codes, therefore it
    /// assumes that this object is always active. 
    /// </summary>
    public class Mimic : MonoBehaviour
    {
        public SpriteRenderer targetSpriteRenderer;
        SpriteRenderer _itsRender;

        void Start()
        {
            _itsRender = GetComponent<SpriteRenderer>();
        }

        /// <summary>
        /// Copies every frame so this renderer follows sprite swaps on the target. Both renderers
        /// must exist.
        /// </summary>
        void Update()
        {
            _itsRender.sprite = targetSpriteRenderer.sprite;
        }
    }
}
