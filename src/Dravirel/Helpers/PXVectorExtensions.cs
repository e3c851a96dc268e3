/*
 * Drops z from a Vector3, keeping x and y.
 */
using UnityEngine;

namespace Dravirel.Helpers
{
    public static class PXVectorExtensions
    {
        public static Vector2 To2D(this Vector3 vector)
        {
            return new Vector2(vector.x, vector.y);
        }
    }
}
