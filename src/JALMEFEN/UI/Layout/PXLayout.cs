/*
 * Stacks the active direct children that carry PXLayoutElement into a row or column starting from
 * a chosen corner of this RectTransform, every frame and in edit mode. Each child's anchors and
 * pivot are pinned to that corner. Two trackers then move out from the corner: one advances by
 * each child's size plus spacing along the stack, and the other keeps the largest size across it.
 * Padding is added at both ends, and optional centering shifts the children by half the total. The
 * resulting extents become verticalIdeal and horizontalIdeal, which can also resize this object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace JALMEFEN.UI.Layout
{
    [ExecuteAlways]
    public class PXLayout : MonoBehaviour
    {
        [SerializeField] private LayoutType type;
        [SerializeField] private LayoutCorner corner;
        [SerializeField] private bool useScale;
        [SerializeField] private bool inverse;

        [SerializeField] private bool verticalFit;
        [SerializeField] private bool horizontalFit;

        [SerializeField] private float paddingUp;
        [SerializeField] private float paddingDown;
        [SerializeField] private float paddingLeft;
        [SerializeField] private float paddingRight;
        [SerializeField] private float verticalSpacing;
        [SerializeField] private float horizontalSpacing;

        [SerializeField] private List<PXLayoutElement> elements = new();

        /// <summary>
        /// Total height and width from the last layout pass, padding included.
        /// </summary>
        public float verticalIdeal;
        public float horizontalIdeal;

        private RectTransform rt;

        private readonly Dictionary<LayoutCorner, Vector2> cornerAnchor = new() {
            { LayoutCorner.TopLeft, new Vector2(0f, 1f) },
            { LayoutCorner.TopCenter, new Vector2(0.5f, 1f) },
            { LayoutCorner.TopRight, new Vector2(1f, 1f) },
            { LayoutCorner.MiddleLeft, new Vector2(0f, 0.5f) },
            { LayoutCorner.MiddleCenter, new Vector2(0.5f, 0.5f) },
            { LayoutCorner.MiddleRight, new Vector2(1f, 0.5f) },
            { LayoutCorner.BottomLeft, new Vector2(0f, 0f) },
            { LayoutCorner.BottomCenter, new Vector2(0.5f, 0f) },
            { LayoutCorner.BottomRight, new Vector2(1f, 0f) }
        };

        /// <summary>
        /// x is the sign for the vertical tracker, positive going up from bottom corners and
        /// negative going down from top and middle corners. y is the sign for the horizontal
        /// tracker, negative only for right corners.
        /// </summary>
        private readonly Dictionary<LayoutCorner, Vector2Int> cornerDirection = new() {
            { LayoutCorner.TopLeft, new Vector2Int(-1, 1) },
            { LayoutCorner.TopCenter, new Vector2Int(-1, 1) },
            { LayoutCorner.TopRight, new Vector2Int(-1, -1) },
            { LayoutCorner.MiddleLeft, new Vector2Int(-1, 1) },
            { LayoutCorner.MiddleCenter, new Vector2Int(-1, 1) },
            { LayoutCorner.MiddleRight, new Vector2Int(-1, -1) },
            { LayoutCorner.BottomLeft, new Vector2Int(1, 1) },
            { LayoutCorner.BottomCenter, new Vector2Int(1, 1) },
            { LayoutCorner.BottomRight, new Vector2Int(1, -1) }
        };

        private void Awake()
        {
            rt = transform as RectTransform;
        }

        private void LateUpdate()
        {
            UpdateLayout();
        }

        public void UpdateLayout()
        {
            // Covers calls made before Awake has run.
            if (rt == null)
            {
                rt = transform as RectTransform;
            }
            
            // Only active direct children count, and deeper descendants are skipped; ordering by
            // sibling index follows the hierarchy order.
            elements = GetComponentsInChildren<PXLayoutElement>().Where(l => l.gameObject.activeInHierarchy && l.transform.parent == transform).ToList();
            elements = elements.OrderBy(layoutElement => layoutElement.RT.GetSiblingIndex()).ToList();

            int cornerXDirection = cornerDirection[corner].x;
            int cornerYDirection = cornerDirection[corner].y;

            bool horizontalCenter = false;
            bool verticalCenter = false;

            // The flags are named for the axis across the stack: verticalCenter centers a row on a
            // top or bottom center anchor, and horizontalCenter centers a column on a middle
            // anchor.
            switch (corner)
            {
                case LayoutCorner.TopCenter:
                case LayoutCorner.BottomCenter:
                    verticalCenter = type == LayoutType.Horizontal;
                    break;
                case LayoutCorner.MiddleLeft:
                case LayoutCorner.MiddleRight:
                    horizontalCenter = type == LayoutType.Vertical;
                    break;
                case LayoutCorner.MiddleCenter:
                    horizontalCenter = type == LayoutType.Vertical;
                    verticalCenter = type == LayoutType.Horizontal;
                    break;
                default:
                    break;
            }

            // Start value + Padding
            float vITracker = (cornerXDirection == 1 ? paddingDown : paddingUp) * cornerXDirection;
            float hITracker = (cornerYDirection == 1 ? paddingLeft : paddingRight) * cornerYDirection;
            
            // The leading padding is kept on its own as the cross-axis start, where every child is
            // placed and from which the largest extent is measured.
            float verticalPadding = (cornerXDirection == 1 ? paddingDown : paddingUp) * cornerXDirection;
            float horizontalPadding = (cornerYDirection == 1 ? paddingLeft : paddingRight) * cornerYDirection;
            
            List<PXLayoutElement> layouts = elements;
            // Reverse also changes elements, since both names refer to one list; that list is
            // rebuilt on the next call.
            if (inverse)
            {
                layouts.Reverse();
            }
            
            for (int i = 0; i < layouts.Count; i++)
            {
                PXLayoutElement layoutElement = layouts[i];

                // Anchors and pivot all sit on the corner, so anchoredPosition measures from that
                // corner inward.
                layoutElement.RT.pivot = layoutElement.RT.anchorMax = layoutElement.RT.anchorMin = cornerAnchor[corner];

                switch (type)
                {
                    case LayoutType.Vertical:
                        layoutElement.RT.anchoredPosition = new Vector2(horizontalPadding, vITracker);
                        // Example: a TopLeft column with paddingUp 10, two children 20 high and
                        // spacing 4 puts the first child at y -10 and the second at -34, and the
                        // tracker ends at -54.
                        vITracker += layoutElement.RT.rect.height * (useScale ? layoutElement.RT.localScale.y : 1f) * cornerXDirection;
                        if (i < layouts.Count - 1)
                        {
                            vITracker += (verticalSpacing) * cornerXDirection;
                        }
                         
                        float width = layoutElement.RT.rect.width * (useScale ? layoutElement.RT.localScale.x : 1f);
                        // Keeps the cross tracker at the padding plus the widest child, signed by
                        // direction.
                        if (width > Mathf.Abs(hITracker - horizontalPadding))
                        {
                            hITracker = horizontalPadding + width * cornerYDirection;
                        }
                        break;
                    case LayoutType.Horizontal:

                        float size = layoutElement.RT.rect.height * (useScale ? layoutElement.RT.localScale.y : 1f);
                        if (size > Mathf.Abs(vITracker - verticalPadding))
                        {
                            vITracker = verticalPadding + size * cornerXDirection;
                        }
                        
                        layoutElement.RT.anchoredPosition = new Vector2(hITracker, verticalPadding);
                        hITracker += layoutElement.RT.rect.width * (useScale ? layoutElement.RT.localScale.x : 1f) * cornerYDirection;
                        if (i < layouts.Count - 1)
                        {
                            hITracker += (horizontalSpacing) * cornerYDirection;
                        }
                        break;
                    case LayoutType.Grid:
                        throw new ArgumentOutOfRangeException();
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            
            // Adds the trailing padding on the far side; continuing the example, a paddingDown of
            // 5 makes it -59, so verticalIdeal is 59.
            vITracker += (cornerXDirection != 1 ? paddingDown : paddingUp) * cornerXDirection;
            hITracker += (cornerYDirection != 1 ? paddingLeft : paddingRight) * cornerYDirection;
            
            
            if (verticalCenter || horizontalCenter)
            {
                foreach (PXLayoutElement layoutElement in layouts)
                {
                    Vector2 p = layoutElement.RT.anchoredPosition;
                    // Shifts each child by half the signed total. Example: a TopCenter row of two
                    // children 30 wide with spacing 10 totals 70, which moves x from 0 and 40 to
                    // -35 and 5, centred on the anchor.
                    layoutElement.RT.anchoredPosition = new Vector2(p.x + (verticalCenter ? -cornerYDirection * hITracker / 2f : 0), p.y + (horizontalCenter ? cornerXDirection * vITracker / 2f : 0));
                    
                    if (verticalCenter)
                    {
                        // A left-edge pivot makes each x the child's left edge, which matches the
                        // shifted positions.
                        layoutElement.RT.pivot = new Vector2(0f, cornerAnchor[corner].y);
                    }
                    
                    if (horizontalCenter)
                    {
                        // A top-edge pivot likewise makes each y the child's top edge.
                        layoutElement.RT.pivot = new Vector2(cornerAnchor[corner].x, 1f);
                    }
                }
            }
            

            verticalIdeal = Mathf.Abs(vITracker);
            horizontalIdeal = Mathf.Abs(hITracker);

            // Only axes whose fit flag is set are resized; the other axis keeps its current
            // sizeDelta.
            rt.sizeDelta = new Vector2(horizontalFit ? horizontalIdeal : rt.sizeDelta.x, verticalFit ? verticalIdeal : rt.sizeDelta.y);
        }
    }
}
