using Pathfinding;
using Sirenix.OdinInspector;
using UnityEngine;
using JALMEFEN.WeaponNamespace;
using PXUtility;

namespace TALSAREL
{
    #region Enums

    public enum StateType
    {
        Attacking, Chasing, Wandering,Frozen
    }

    #endregion
}
