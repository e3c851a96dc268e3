/*
 * States Attacking (0), Chasing, Wandering and Frozen (3); the default is Attacking.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace TALSAREL
{
    #region Enums

    public enum StateType
    {
        Attacking, Chasing, Wandering,Frozen
    }

    #endregion
}
