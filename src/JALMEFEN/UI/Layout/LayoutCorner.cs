/*
 * Nine anchor positions in row-major order, so each value is row times three plus column: TopLeft
 * 0, MiddleCenter 4, BottomRight 8.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace JALMEFEN.UI.Layout
{
    #region Enums

    public enum LayoutCorner
    {
        TopLeft, TopCenter, TopRight,
        MiddleLeft, MiddleCenter, MiddleRight,
        BottomLeft, BottomCenter, BottomRight
    }
    

    #endregion
}
