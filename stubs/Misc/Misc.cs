// Stand-ins for ALINE (Drawing: immediate-mode debug drawing, a no-op without a renderer) and
// JetBrains.Annotations (code-analysis attributes).
using System;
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

namespace JetBrains.Annotations
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.GenericParameter)]
    public sealed class NotNullAttribute : Attribute { }
}
