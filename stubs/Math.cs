// Stand-in of the Unity engine: vectors, rotations about z, rects and math, in 2D.
namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) => (this.x, this.y) = (x, y);
        public static Vector2 zero => new Vector2(0, 0);
        public float magnitude => Mathf.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 0 ? this / magnitude : zero;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => a * d;
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) => (this.x, this.y, this.z) = (x, y, z);
        public static Vector3 right => new Vector3(1, 0);
        /// <summary>
        /// Drops z before normalizing, so the result has z 0, unlike Unity, which normalizes all
        /// three components.
        /// </summary>
        public Vector3 normalized => ((Vector2)this).normalized;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Quaternion
    {
        internal float z; // degrees
        public static Quaternion identity => new Quaternion();
        /// <summary>
        /// Keeps only the z angle in degrees, unlike Unity, which also rotates about x and y.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { z = z };

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection) =>
            Euler(0, 0, (Mathf.Atan2(toDirection.y, toDirection.x) - Mathf.Atan2(fromDirection.y, fromDirection.x)) * Mathf.Rad2Deg);

        public static Quaternion operator *(Quaternion a, Quaternion b) => Euler(0, 0, a.z + b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float cos = Mathf.Cos(q.z * Mathf.Deg2Rad), sin = Mathf.Sin(q.z * Mathf.Deg2Rad);
            return new Vector3(v.x * cos - v.y * sin, v.x * sin + v.y * cos, v.z);
        }
    }

    public struct Rect
    {
        public Vector2 min, max;
        public Vector2 center => (min + max) / 2;
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)System.Math.PI / 180, Rad2Deg = 1 / Deg2Rad;
        public static float Max(float a, float b) => System.Math.Max(a, b);
        public static int Max(int a, int b) => System.Math.Max(a, b);
        public static float Min(float a, float b) => System.Math.Min(a, b);
        public static float Lerp(float a, float b, float t) => a + (b - a) * t;
        public static float Sqrt(float f) => (float)System.Math.Sqrt(f);
        public static float Cos(float f) => (float)System.Math.Cos(f);
        public static float Sin(float f) => (float)System.Math.Sin(f);
        public static float Atan2(float y, float x) => (float)System.Math.Atan2(y, x);
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        /// <summary>
        /// Max is never returned here, since NextDouble stays below 1, unlike Unity's float Range,
        /// which includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (max - min) * (float)random.NextDouble();
        public static int Range(int min, int max) => random.Next(min, max); // max exclusive
    }
}
