// Stand-in for ALINE (Drawing: immediate-mode debug drawing, a no-op without a renderer).
using UnityEngine;

namespace Drawing
{
    public static class Draw
    {
        public static CommandBuilder ingame => default;
    }

    public struct CommandBuilder
    {
        // ALINE takes Unity.Mathematics float3 (which converts from Vector3 and from a scalar); Vector3/float stand in.
        public void CircleXY(Vector3 center, float radius, float startAngle = 0f, float endAngle = 2 * Mathf.PI) { }
        public void SolidCircleXY(Vector3 center, float radius, float startAngle = 0f, float endAngle = 2 * Mathf.PI) { }
        public void Line(Vector3 a, Vector3 b) { }
        public void WireBox(Vector3 center, float size, Color color) { }
    }
}
