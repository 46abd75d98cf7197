// Stand-in for the Unity.Mathematics package: float3, float4, int2, int3, int4, quaternion and math (as the code uses them).
using System;

namespace Unity.Mathematics
{
    /// <summary>
    /// Unlike in Unity.Mathematics, this stub's vector types have no arithmetic operators or
    /// swizzles; only construction, conversion and equality exist.
    /// </summary>
    [Serializable]
    public struct float3 : IEquatable<float3>
    {
        public float x;
        public float y;
        public float z;

        public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static implicit operator float3(float v) { return new float3(v, v, v); }
        public static implicit operator float3(UnityEngine.Vector3 v) { return new float3(v.x, v.y, v.z); }
        public static implicit operator UnityEngine.Vector3(float3 v) { return new UnityEngine.Vector3(v.x, v.y, v.z); }

        public bool Equals(float3 rhs) { return x == rhs.x && y == rhs.y && z == rhs.z; }
        public override bool Equals(object o) { return o is float3 v && Equals(v); }
        public override int GetHashCode() { return HashCode.Combine(x, y, z); }
        public override string ToString() { return string.Format("float3({0}f, {1}f, {2}f)", x, y, z); }
    }

    [Serializable]
    public struct float4 : IEquatable<float4>
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public float4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static implicit operator float4(float v) { return new float4(v, v, v, v); }

        public bool Equals(float4 rhs) { return x == rhs.x && y == rhs.y && z == rhs.z && w == rhs.w; }
        public override bool Equals(object o) { return o is float4 v && Equals(v); }
        public override int GetHashCode() { return HashCode.Combine(x, y, z, w); }
        public override string ToString() { return string.Format("float4({0}f, {1}f, {2}f, {3}f)", x, y, z, w); }
    }

    [Serializable]
    public struct int2 : IEquatable<int2>
    {
        public int x;
        public int y;

        public int2(int x, int y) { this.x = x; this.y = y; }

        public static implicit operator int2(int v) { return new int2(v, v); }

        public bool Equals(int2 rhs) { return x == rhs.x && y == rhs.y; }
        public override bool Equals(object o) { return o is int2 v && Equals(v); }
        public override int GetHashCode() { return HashCode.Combine(x, y); }
        public override string ToString() { return string.Format("int2({0}, {1})", x, y); }
    }

    [Serializable]
    public struct int3 : IEquatable<int3>
    {
        public int x;
        public int y;
        public int z;

        public int3(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }

        public static implicit operator int3(int v) { return new int3(v, v, v); }

        public bool Equals(int3 rhs) { return x == rhs.x && y == rhs.y && z == rhs.z; }
        public override bool Equals(object o) { return o is int3 v && Equals(v); }
        public override int GetHashCode() { return HashCode.Combine(x, y, z); }
        public override string ToString() { return string.Format("int3({0}, {1}, {2})", x, y, z); }
    }

    [Serializable]
    public struct int4 : IEquatable<int4>
    {
        public int x;
        public int y;
        public int z;
        public int w;

        public int4(int x, int y, int z, int w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static implicit operator int4(int v) { return new int4(v, v, v, v); }

        public bool Equals(int4 rhs) { return x == rhs.x && y == rhs.y && z == rhs.z && w == rhs.w; }
        public override bool Equals(object o) { return o is int4 v && Equals(v); }
        public override int GetHashCode() { return HashCode.Combine(x, y, z, w); }
        public override string ToString() { return string.Format("int4({0}, {1}, {2}, {3})", x, y, z, w); }
    }

    // value = (x, y, z, w) with w the real part.
    [Serializable]
    public struct quaternion : IEquatable<quaternion>
    {
        public float4 value;

        public quaternion(float x, float y, float z, float w) { value = new float4(x, y, z, w); }

        // angle in radians about a unit-length axis.
        public static quaternion AxisAngle(float3 axis, float angle)
        {
            float s = (float)Math.Sin(0.5f * angle);
            float c = (float)Math.Cos(0.5f * angle);
            return new quaternion(axis.x * s, axis.y * s, axis.z * s, c);
        }

        public static implicit operator UnityEngine.Quaternion(quaternion q) { return new UnityEngine.Quaternion(q.value.x, q.value.y, q.value.z, q.value.w); }
        public static implicit operator quaternion(UnityEngine.Quaternion q) { return new quaternion(q.x, q.y, q.z, q.w); }

        public bool Equals(quaternion rhs) { return value.Equals(rhs.value); }
        public override bool Equals(object o) { return o is quaternion q && Equals(q); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return string.Format("quaternion({0}f, {1}f, {2}f, {3}f)", value.x, value.y, value.z, value.w); }
    }

    /// <summary>
    /// This stub has only sqrt and atan2, while Unity's math class also has sin, cos, dot,
    /// normalize and mul, among much else.
    /// </summary>
    public static class math
    {
        public static float sqrt(float x) { return (float)Math.Sqrt(x); }
        public static float atan2(float y, float x) { return (float)Math.Atan2(y, x); }
    }
}
