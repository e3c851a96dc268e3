/*
 * On Start, adds a child at this object's position that holds a SpriteMask cut from this
 * renderer's current sprite. It then sets the renderer to show only inside that mask. A
 * SpriteRenderer must be on the same object.
 */
using UnityEngine;

namespace Dravirel.Helpers
{
    public class MaskMaker : MonoBehaviour
    {
        SpriteRenderer _targetSpriteRenderer;

        void Start()
        {
            _targetSpriteRenderer = GetComponent<SpriteRenderer>();

            var go = new GameObject()
            {
                transform =
                {
                    position = this.transform.position,
                    parent = this.transform
                }
            };
            var masker = go.AddComponent<SpriteMask>();
            masker.sprite = _targetSpriteRenderer.sprite;

            _targetSpriteRenderer.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
        }
    }
}
