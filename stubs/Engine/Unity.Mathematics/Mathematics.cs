// Stand-in for the Unity.Mathematics package: float3, quaternion, half, math, Random (formulas as the package's source).
using System;
namespace Unity.Mathematics
{
    public struct float3 : IEquatable<float3>
    {
        public float x, y, z;
        public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public float3(float v) { x = y = z = v; }
        public static float3 operator +(float3 a, float3 b) => new float3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static float3 operator -(float3 a, float3 b) => new float3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static float3 operator -(float3 a) => new float3(-a.x, -a.y, -a.z);
        public static float3 operator *(float3 a, float3 b) => new float3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static float3 operator *(float3 a, float b) => new float3(a.x * b, a.y * b, a.z * b);
        public static float3 operator *(float b, float3 a) => new float3(a.x * b, a.y * b, a.z * b);
        public static float3 operator /(float3 a, float b) => new float3(a.x / b, a.y / b, a.z / b);
        public static implicit operator float3(float v) => new float3(v);
        public static implicit operator float3(UnityEngine.Vector3 v) => new float3(v.x, v.y, v.z);
        public static implicit operator UnityEngine.Vector3(float3 v) => new UnityEngine.Vector3(v.x, v.y, v.z);
        public bool Equals(float3 o) => x == o.x && y == o.y && z == o.z;
        public override bool Equals(object o) => o is float3 v && Equals(v);
        /// <summary>
        /// HashCode.Combine is seeded per process, so hashes differ between runs, unlike the
        /// package's float3, whose hash is a fixed function of its bits.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"float3({x}f, {y}f, {z}f)";
    }

    public struct quaternion
    {
        public float x, y, z, w;
        public quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static readonly quaternion identity = new quaternion(0, 0, 0, 1);
        public static implicit operator quaternion(UnityEngine.Quaternion q) => new quaternion(q.x, q.y, q.z, q.w);
        public static implicit operator UnityEngine.Quaternion(quaternion q) => new UnityEngine.Quaternion(q.x, q.y, q.z, q.w);
    }

    public struct half : IEquatable<half>
    {
        public ushort value;
        public half(float v) { value = BitConverter.HalfToUInt16Bits((Half)v); }
        public static explicit operator half(float v) => new half(v);
        public static implicit operator float(half h) => (float)BitConverter.UInt16BitsToHalf(h.value);
        public bool Equals(half o) => value == o.value;
        public override bool Equals(object o) => o is half h && Equals(h);
        public override int GetHashCode() => value;
        public override string ToString() => ((float)this).ToString();
    }

    public static class math
    {
        public const float EPSILON = 1.1920928955078125e-7f;
        public static float abs(float x) => MathF.Abs(x);
        /// <summary>
        /// If b is NaN this returns NaN, unlike the package's float min, which then returns a.
        /// </summary>
        public static float min(float a, float b) => a < b ? a : b;
        public static int min(int a, int b) => a < b ? a : b;
        public static float dot(float3 a, float3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float lengthsq(float3 v) => dot(v, v);
        public static float length(float3 v) => MathF.Sqrt(dot(v, v));
        public static float distancesq(float3 a, float3 b) => lengthsq(b - a);
        public static float distance(float3 a, float3 b) => length(b - a);
        public static float3 normalize(float3 v) => v * (1f / MathF.Sqrt(dot(v, v)));
        public static float3 lerp(float3 a, float3 b, float t) => a + t * (b - a);
    }

    public struct Random
    {
        public uint state;
        public Random(uint seed) { state = seed; NextState(); }
        uint NextState()
        {
            uint t = state;
            state ^= state << 13; state ^= state >> 17; state ^= state << 5;
            return t;
        }
        public int NextInt(int max) => (int)((NextState() * (ulong)max) >> 32);
        public int NextInt(int min, int max) { uint range = (uint)(max - min); return (int)((NextState() * (ulong)range) >> 32) + min; }
        public float NextFloat() => BitConverter.UInt32BitsToSingle(0x3f800000u | (NextState() >> 9)) - 1f;
        public float3 NextFloat3() { float a = NextFloat(), b = NextFloat(), c = NextFloat(); return new float3(a, b, c); }
        public float3 NextFloat3(float3 min, float3 max) => NextFloat3() * (max - min) + min;
    }
}
