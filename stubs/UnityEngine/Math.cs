// A plain stand-in for Unity's engine (no registry serves Unity): its vectors, colours and maths,
// with only the members that the scripts call.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Alpha stays 1 in this stub, while Unity's Color.Lerp blends alpha along with r, g and b.
    /// </summary>
    public struct Vector3
    {
        // Positions and colours that differ by less than this are equal, so a Lerp reaches its end
        const float c_TOLERANCE = 0.00001f;

        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3 normalized { get { float length = Distance(this, new Vector3()); return length > 0 ? this * (1 / length) : this; } }

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;

            return Mathf.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * Mathf.Clamp(t, 0, 1);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }

        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }

        public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }

        public static bool operator ==(Vector3 a, Vector3 b) { return Distance(a, b) < c_TOLERANCE; }

        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
    }

    public struct Quaternion
    {
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1;
        }

        public static Color Lerp(Color from, Color to, float t)
        {
            t = Mathf.Clamp(t, 0, 1);

            return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t);
        }

        /// <summary>
        /// Alpha is left out of this comparison, while Unity's Color equality compares all four
        /// channels.
        /// </summary>
        public static bool operator ==(Color x, Color y)
        {
            return new Vector3(x.r, x.g, x.b) == new Vector3(y.r, y.g, y.b);
        }

        public static bool operator !=(Color x, Color y) { return !(x == y); }
    }

    public static class Mathf
    {
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }

        public static float Sin(float f) { return (float)Math.Sin(f); }

        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }

        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }

        public static int Min(int a, int b) { return a < b ? a : b; }
    }

    public static class Random
    {
        static System.Random m_random = new System.Random();

        // max excluded; min when there is nothing between them
        public static int Range(int min, int max)
        {
            return max > min ? m_random.Next(min, max) : min;
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * (float)m_random.NextDouble();
        }
    }
}
