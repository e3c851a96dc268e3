/*
 * Stat value kinds Float, Boolean, Int and String, valued 0 to 3.
 */
using System;
using JALMEFEN.ActionPipelineSystem;
using Sirenix.OdinInspector;
using Unity.Mathematics;
using UnityEngine;

namespace JALMEFEN.Stats
{
    public enum StatTypes
    {
        Float, Boolean, Int, String
    }
}
