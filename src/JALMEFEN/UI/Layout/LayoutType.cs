/*
 * Layout arrangements: Vertical (0), Horizontal (1) or Grid (2).
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace JALMEFEN.UI.Layout
{
    #region Enums

    public enum LayoutType
    {
        Vertical, Horizontal, Grid
    }

    #endregion
}
