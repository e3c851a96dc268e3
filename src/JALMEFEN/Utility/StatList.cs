/*
 * Two listed stats: HP (0) and Damage (1).
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace JALMEFEN.Utility
{
    public enum StatList
    {
        HP,Damage
    }
}
