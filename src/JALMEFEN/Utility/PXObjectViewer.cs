/*
 * Draws a pointer toward a target. Each frame it sits on a circle of radius around its anchor in
 * the direction from the hero to the target, turns its cursor that way, and hides while the
 * target's renderer is visible. Init must run before the first Update, because Follow uses the
 * cached RectTransforms.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaRel;
using DG.Tweening;
using JALMEFEN.Math;
using AlmeTro.RPG;

namespace JALMEFEN.Utility {
    public class PXObjectViewer : MonoBehaviour {
        public float radius = 175f;
        public Image cursor;
        public Image icon;
        public Transform target;

        private RectTransform _rt;
        private RectTransform _cursorRt;
        private Renderer _renderer;

        public Transform Reference => Hero.Instance.transform;

        public void Init(Sprite cursorSprite, Sprite iconSprite, Transform targetObject, Renderer renderer = null) {
            this.cursor.sprite = cursorSprite;
            this.icon.sprite = iconSprite;
            target = targetObject;
            _rt = transform as RectTransform;
            _cursorRt = cursor.transform as RectTransform;
            _renderer = renderer;
        }

        private void Update() {
            Follow();
        }
        
        private void Follow() {
            if (target == null || !target.gameObject.activeInHierarchy) {
                Destroy(gameObject);
                return;
            }

            // Distance is measured from ScarletController.Instance, while the direction below uses
            // Hero.Instance; a target 200 units or more away hides both images.
            if (target != null && Vector2.Distance(target.position, ScarletController.Instance.transform.position) >= 200f) {
                cursor.enabled = icon.enabled = false;
                return;
            }
            
            if (_renderer == null || (_renderer != null && !_renderer.isVisible)) {
                cursor.enabled = icon.enabled = true;
            } else {
                cursor.enabled = icon.enabled = false;
            }
            Vector2 deltaVector = (target.position - Reference.position);
            float rotation = PXMath.VectorToEulerAngle(deltaVector);
            cursor.transform.localRotation = Quaternion.Euler(0, 0, rotation - 90f);
            // Example: a delta of (3, 4) normalises to (0.6, 0.8), putting the cursor at (7.2,
            // 9.6) inside the viewer and the viewer at (105, 140) with the default radius.
            _cursorRt.anchoredPosition = deltaVector.normalized * 12;
            _rt.anchoredPosition = deltaVector.normalized * radius;
        }
    }
}
