/*
 * Day phases, where AllDay comes after the three single phases, and a serializable light setting
 * holding intensity, color and separate transition times for each.
 */
using System;
using UnityEngine;

namespace JALMEFEN.DayCycle.DayCycle
{
    public enum DayPhase
    {
        Morning, Afternoon, Night, AllDay
    }

    [Serializable]
    public struct LightConfig
    {
        public float intensity;
        public Color color;
        public float colorTransitionTime;
        public float intensityTransitionTime;
    }
}
