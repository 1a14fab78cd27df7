// Stand-in for the Unity engine's maths types (UnityEngine: Vector2, Vector3, Quaternion, Color,
// Rect, Bounds, Mathf). Not the real engine: plain value types with the members the scripts use.
using System;

namespace UnityEngine
{
    /// <summary>A 2D vector; converts implicitly to and from Vector3 (z dropped or set to 0).</summary>
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 up { get { return new Vector2(0f, 1f); } }
        public static Vector2 down { get { return new Vector2(0f, -1f); } }

        public float magnitude { get { return (float)Math.Sqrt((double)x * x + (double)y * y); } }

        /// <summary>The vector scaled to length 1, or zero when it is too short to normalise.</summary>
        public Vector2 normalized
        {
            get
            {
                float length = magnitude;
                return length > 1e-5f ? new Vector2(x / length, y / length) : zero;
            }
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }

        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    // == is the engine's approximate comparison; nothing calls Equals or GetHashCode on a vector.
#pragma warning disable CS0660, CS0661
    /// <summary>A 3D vector (positions, scales, offsets).</summary>
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

        public float magnitude { get { return (float)Math.Sqrt((double)x * x + (double)y * y + (double)z * z); } }

        /// <summary>The vector scaled to length 1, or zero when it is too short to normalise.</summary>
        public Vector3 normalized
        {
            get
            {
                float length = magnitude;
                return length > 1e-5f ? new Vector3(x / length, y / length, z / length) : zero;
            }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        /// <summary>Approximate equality: the two points are less than 1e-5 apart.</summary>
        public static bool operator ==(Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x;
            float dy = a.y - b.y;
            float dz = a.z - b.z;
            return dx * dx + dy * dy + dz * dz < 1e-5f * 1e-5f;
        }

        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        internal static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
    }
#pragma warning restore CS0660, CS0661

    /// <summary>
    /// A rotation. The scripts only ever write Quaternion.identity, so every rotation here is the
    /// identity: it holds nothing, turns no point and has all Euler angles 0.
    /// </summary>
    public struct Quaternion
    {
        public static Quaternion identity { get { return new Quaternion(); } }

        /// <summary>The rotation as Euler angles in degrees (all 0).</summary>
        public Vector3 eulerAngles { get { return Vector3.zero; } }

        /// <summary>Rotates the point by this rotation (the identity leaves it where it is).</summary>
        public static Vector3 operator *(Quaternion q, Vector3 v) { return v; }
    }

    /// <summary>An RGBA colour with components in 0..1.</summary>
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f)
        {
        }

        /// <summary>Blends from a to b; t is clamped to 0..1.</summary>
        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(
                a.r + (b.r - a.r) * t,
                a.g + (b.g - a.g) * t,
                a.b + (b.b - a.b) * t,
                a.a + (b.a - a.a) * t);
        }
    }

    /// <summary>
    /// An axis-aligned rectangle given by x, y, width and height. Setting yMin keeps yMax and the
    /// other way round.
    /// </summary>
    public struct Rect
    {
        private float left;
        private float bottom;
        private float wide;
        private float high;

        public Rect(float x, float y, float width, float height)
        {
            left = x;
            bottom = y;
            wide = width;
            high = height;
        }

        public float x { get { return left; } }
        public float y { get { return bottom; } }
        public float width { get { return wide; } }
        public float height { get { return high; } }

        public float xMin
        {
            get { return Math.Min(left, left + wide); }
        }

        public float yMin
        {
            get { return Math.Min(bottom, bottom + high); }
            set
            {
                float top = yMax;
                bottom = value;
                high = top - bottom;
            }
        }

        public float xMax
        {
            get { return Math.Max(left, left + wide); }
        }

        public float yMax
        {
            get { return Math.Max(bottom, bottom + high); }
            set { high = value - bottom; }
        }
    }

    /// <summary>An axis-aligned box in world space (a collider's bounds).</summary>
    public struct Bounds
    {
        private readonly Vector3 middle;
        private readonly Vector3 halfSize;

        internal Bounds(Vector3 center, Vector3 size)
        {
            middle = center;
            halfSize = size * 0.5f;
        }

        internal Vector3 min { get { return middle - halfSize; } }
        public Vector3 max { get { return middle + halfSize; } }
    }

    /// <summary>Float maths helpers; Min has int and float forms, as in Unity.</summary>
    public static class Mathf
    {
        public const float PI = (float)Math.PI;

        public static float Abs(float f) { return Math.Abs(f); }

        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }

        public static float Max(float a, float b) { return a > b ? a : b; }

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
            {
                return min;
            }
            return value > max ? max : value;
        }

        internal static float Clamp01(float value) { return Clamp(value, 0f, 1f); }

        /// <summary>Blends from a to b; t is clamped to 0..1.</summary>
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }

        /// <summary>1 for zero and positive values, -1 for negative ones.</summary>
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }

        /// <summary>Rounds to the nearest integer; halves go to the even one, as Math.Round does.</summary>
        public static int RoundToInt(float f) { return (int)Math.Round(f); }

        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
    }
}
