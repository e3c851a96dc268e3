/*
 * Explicitly int-backed priority; High is 0, so an ascending sort puts High first.
 */
using JALMEFEN.Utility;
using UnityEngine;

namespace GartaRel.Minimap
{
    public enum SpotPriority : int
    {
        High,
        Medium,
        Low
    }
}
