/*
 * Colours and intensity for one light in a room, as set in the Inspector.
 */
using UnityEngine;

namespace JALMEFEN.DayCycle.Time
{
    [System.Serializable]
    public class RoomColorData
    {
        /// <summary>
        /// day, night and rain come with yellow, blue and blue defaults, which the Inspector can
        /// override.
        /// </summary>
        public Color current, day = Color.yellow, night = Color.blue, rain = Color.blue;
        public float intensity = 1f;
    }
}
