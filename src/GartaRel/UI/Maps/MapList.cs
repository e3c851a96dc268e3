/*
 * Map identifiers whose lowercase names are returned as they are by ToString.
 */
using System;
using UnityEngine;



namespace GartaRel.UI.Maps
{
    [Serializable]
    public enum MapList
    {
        nightpine, plaguelands, ocean, scarletbridge, gartarel1
    }
}
