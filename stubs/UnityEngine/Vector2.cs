// Stands in for Unity's engine: written from this project's callers.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 one => new Vector2(1f, 1f);

        public float magnitude => MathF.Sqrt(x * x + y * y);

        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
        public static Vector2 Scale(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, Vector2 b) => new Vector2(a.x / b.x, a.y / b.y);
        /// <summary>Approximate, as in the engine.</summary>
        public static bool operator ==(Vector2 a, Vector2 b) { var d = a - b; return d.x * d.x + d.y * d.y < 1e-10f; }
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public override bool Equals(object obj) => obj is Vector2 v && x == v.x && y == v.y;
        /// <summary>
        /// HashCode.Combine is seeded anew in each process, so hashes change between runs; Unity's
        /// hash is a fixed formula of x and y.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y);

        public override string ToString() => $"({x:F2}, {y:F2})";
    }
}
