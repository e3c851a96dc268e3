/*
 * Base class for tooltip panels that register with TooltipManager, fade in next to a target
 * RectTransform and get their content through ReceiveData. Open puts the panel on the target's
 * position and finds which screen quadrant the target is in. It then offsets the panel to the
 * target corner nearest the screen centre and sets the matching pivot. Close only hides the
 * tooltip object.
 */
using DG.Tweening;
using JALMEFEN.Utility;
using UnityEngine;
using static JALMEFEN.Utility.PXUtility;

namespace JALMEFEN.UI.Tooltip
{
    [RequireComponent(typeof(CanvasGroup))]
    public abstract class TooltipController : MonoBehaviour
    {
        public string id;
        public GameObject tooltip;
        public float fadeDuration = 0.15f;
        public Ease fadeEase = Ease.InQuad;
    
        private CanvasGroup _cg;
        private RectTransform _rt;
        private Coroutine routine;

        /// <summary>
        /// Subclasses fill their fields from the data and call TooltipManager.Instance.Close when
        /// the type does not match.
        /// </summary>
        public abstract void ReceiveData<T>(T data);

        private void Awake()
        {
            _cg = GetComponent<CanvasGroup>();
            _rt = GetComponent<RectTransform>();
        }

        private void Start() {
            // Registration waits for Start so that the manager's Instance, assigned in its Awake,
            // is available.
            TooltipManager.Instance.tooltips.Add(this);

        }

        public void Open(RectTransform targetRt)
        {
            _cg.alpha = 0f;
            // SetUpdate(true) lets the fade run while Time.timeScale is zero, as in a paused menu.
            DOTweenModuleUI.DOFade(_cg, 1f, fadeDuration).SetEase(fadeEase).SetUpdate(true);
            var worldPos = (Vector2)targetRt.position;
            _rt.transform.position = worldPos;
            var screenPos = (Vector2)Camera.main.WorldToScreenPoint(worldPos);
            
            // Overlay canvases have no camera, so the screen point is recomputed with a null
            // camera instead of Camera.main.
            if (TooltipManager.Instance.canvas.renderMode == RenderMode.ScreenSpaceOverlay) screenPos = RectTransformUtility.WorldToScreenPoint(null, targetRt.position);
            
            
            var right = screenPos.x / Screen.width > 0.5f;
            var up = screenPos.y / Screen.height > 0.5f;
            RectCorner corner;
            var pos = _rt.anchoredPosition;
            // For example, a 100x40 target in the top-right quadrant shifts the position by
            // (-50,-20), to the target's bottom-left corner.
            if (right && up)
            {
                corner = RectCorner.BottomLeft;
                pos -= (targetRt.sizeDelta / 2f);
            }
            else if (right)
            {
                corner = RectCorner.TopLeft;
                pos += new Vector2(-targetRt.sizeDelta.x, targetRt.sizeDelta.y) / 2f;
            }
            else if (up)
            {
                corner = RectCorner.BottomRight;
                pos += new Vector2(targetRt.sizeDelta.x, -targetRt.sizeDelta.y) / 2f;
            }
            else
            {
                corner = RectCorner.TopRight;
                pos += (targetRt.sizeDelta / 2f);
            }

            _rt.anchoredPosition = pos;
            _rt.pivot = PXUtility.PivotDict[corner];
            tooltip.SetActive(true);
        }

        public void Close()
        {
            tooltip.SetActive(false);
        }

        private void OnDestroy()
        {
            TooltipManager.Instance.tooltips.Remove(this);
            Close();
        }
    }
}
