/*
 * Tween kinds: Scale (0) and Move (1).
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace PXTween
{
    #region Enums

        public enum TweenType
        {
            Scale, Move
        }

        #endregion
}
