// Stand-in for Unity.Mathematics (package com.unity.mathematics): the quaternion and Random types the scripts touch.
#pragma warning disable CS8981 // lower-case type names are the package's public API
namespace Unity.Mathematics
{
    public struct quaternion
    {
        public float x, y, z, w;
        public quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static readonly quaternion identity = new quaternion(0f, 0f, 0f, 1f);
        public static implicit operator UnityEngine.Quaternion(quaternion q) => new UnityEngine.Quaternion(q.x, q.y, q.z, q.w);
        public static implicit operator quaternion(UnityEngine.Quaternion q) => new quaternion(q.x, q.y, q.z, q.w);
    }

    // Xorshift32 generator, seeded explicitly like the package's Random (seed must be non-zero).
    public struct Random
    {
        public uint state;
        public Random(uint seed) { state = seed == 0 ? 0x6E624EB7u : seed; }
    }
}
