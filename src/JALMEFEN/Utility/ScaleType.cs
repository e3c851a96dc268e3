/*
 * Scaling choices: Simple (0) and Percentage (1).
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace JALMEFEN.Utility
{
    public enum ScaleType
    {
        Simple,Percentage
    }
    
   
}
