// Stands in for Unity's engine: written from this project's callers.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>Degrees; rotates about Z, then X, then Y.</summary>
        public static Quaternion Euler(float x, float y, float z) =>
            AngleAxis(y, new Vector3(0f, 1f, 0f)) * AngleAxis(x, new Vector3(1f, 0f, 0f)) * AngleAxis(z, new Vector3(0f, 0f, 1f));
        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        static Quaternion AngleAxis(float degrees, Vector3 axis)
        {
            var half = degrees * Mathf.Deg2Rad * 0.5f;
            var s = MathF.Sin(half);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, MathF.Cos(half));
        }

        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            var f = forward.normalized;
            // This returns identity silently, whereas Unity also logs that the look rotation
            // viewing vector is zero.
            if (Vector3.SqrMagnitude(f) == 0f)
                return identity;
            var r = Vector3.Cross(upwards, f).normalized;
            if (Vector3.SqrMagnitude(r) == 0f) // forward along up: any right-hand side will do
                r = Vector3.Cross(MathF.Abs(f.x) < 0.9f ? new Vector3(1f, 0f, 0f) : Vector3.forward, f).normalized;
            var u = Vector3.Cross(f, r);
            // Rotation matrix with columns r, u, f.
            float trace = r.x + u.y + f.z;
            if (trace > 0f)
            {
                var s = MathF.Sqrt(trace + 1f) * 2f;
                return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
            }
            if (r.x > u.y && r.x > f.z)
            {
                var s = MathF.Sqrt(1f + r.x - u.y - f.z) * 2f;
                return new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
            }
            if (u.y > f.z)
            {
                var s = MathF.Sqrt(1f + u.y - r.x - f.z) * 2f;
                return new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
            }
            {
                var s = MathF.Sqrt(1f + f.z - r.x - u.y) * 2f;
                return new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, 0.25f * s, (r.y - u.x) / s);
            }
        }

        static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        static float Angle(Quaternion a, Quaternion b)
        {
            var dot = MathF.Min(MathF.Abs(Dot(a, b)), 1f);
            return dot > 1f - 1e-6f ? 0f : MathF.Acos(dot) * 2f * Mathf.Rad2Deg;
        }

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            var angle = Angle(from, to);
            if (angle == 0f)
                return to;
            var t = MathF.Min(1f, maxDegreesDelta / angle);
            // Spherical interpolation along the shorter arc.
            var dot = Dot(from, to);
            if (dot < 0f)
            {
                to = new Quaternion(-to.x, -to.y, -to.z, -to.w);
                dot = -dot;
            }
            var theta = MathF.Acos(MathF.Min(dot, 1f));
            var sin = MathF.Sin(theta);
            var a = MathF.Sin((1f - t) * theta) / sin;
            var b = MathF.Sin(t * theta) / sin;
            return new Quaternion(a * from.x + b * to.x, a * from.y + b * to.y, a * from.z + b * to.z, a * from.w + b * to.w);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            var t = 2f * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }
    }
}
