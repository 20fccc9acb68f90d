// Stand-in for the 3D engine (not the engine itself): vectors, quaternions, matrices, colours and
// number helpers, with the engine's conventions: left-handed axes, angles in degrees, Euler
// rotations applied Z first, then X, then Y.
using System;
using N = System.Numerics;

namespace UnityEngine
{
    public enum Space { World, Self }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static float Distance(Vector2 a, Vector2 b) => ((Vector3)a - b).magnitude;
        public static Vector2 operator /(Vector2 v, float d) => new Vector2(v.x / d, v.y / d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) : this(x, y, 0) { }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        internal static Vector3 up => new Vector3(0, 1, 0);
        internal static Vector3 forward => new Vector3(0, 0, 1);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 v, float d) => new Vector3(v.x * d, v.y * d, v.z * d);

        internal float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        internal Vector3 normalized => magnitude > 1e-6f ? this * (1 / magnitude) : zero;
        internal float this[int i] => i == 0 ? x : i == 1 ? y : z;
        internal static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        internal static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(MathF.Min(a.x, b.x), MathF.Min(a.y, b.y), MathF.Min(a.z, b.z));
        internal static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(MathF.Max(a.x, b.x), MathF.Max(a.y, b.y), MathF.Max(a.z, b.z));
        internal static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        internal Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion Euler(float x, float y, float z) => Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z);
        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        /// <summary>Normalized blend along the shorter arc; t is clamped to 0..1.</summary>
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) =>
            From(N.Quaternion.Normalize(N.Quaternion.Lerp(a.Q, b.Q, Math.Clamp(t, 0, 1))));

        /// <summary>Angles in degrees, each in 0..360, such that Euler(eulerAngles) gives this rotation.</summary>
        public Vector3 eulerAngles
        {
            get
            {
                // From the rotation matrix Ry * Rx * Rz; when x is near +-90 degrees, z is taken as 0.
                float m02 = 2 * (x * z + w * y), m22 = 1 - 2 * (x * x + y * y), cosX = MathF.Sqrt(m02 * m02 + m22 * m22);
                float ex = MathF.Atan2(2 * (w * x - y * z), cosX), ey, ez = 0;
                if (cosX > 1e-3f)
                {
                    ey = MathF.Atan2(m02, m22);
                    ez = MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
                }
                else ey = MathF.Atan2(2 * (w * y - x * z), 1 - 2 * (y * y + z * z));
                return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
            }
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var r = N.Vector3.Transform(new N.Vector3(v.x, v.y, v.z), q.Q);
            return new Vector3(r.X, r.Y, r.Z);
        }

        internal static Quaternion Inverse(Quaternion q) => From(N.Quaternion.Inverse(q.Q));

        /// <summary>The rotation that turns the z axis to forward with the y axis as near to up as it can.</summary>
        internal static Quaternion LookRotation(Vector3 forward, Vector3 up)
        {
            Vector3 f = forward.normalized, r = Vector3.Cross(up, f).normalized;
            if (r.magnitude < 0.5f) r = Vector3.Cross(new Vector3(0, 0, -1), f).normalized;
            Vector3 u = Vector3.Cross(f, r);
            return From(N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(r.x, r.y, r.z, 0, u.x, u.y, u.z, 0, f.x, f.y, f.z, 0, 0, 0, 0, 1)));
        }

        N.Quaternion Q => new N.Quaternion(x, y, z, w);
        static Quaternion From(N.Quaternion q) => new Quaternion(q.X, q.Y, q.Z, q.W);
        static float Degrees(float radians) => (radians * 180 / MathF.PI % 360 + 360) % 360;

        static Quaternion Axis(float ax, float ay, float az, float degrees)
        {
            float half = degrees * MathF.PI / 360, s = MathF.Sin(half);
            return new Quaternion(ax * s, ay * s, az * s, MathF.Cos(half));
        }
    }

    /// <summary>A 4x4 matrix applied to column vectors: a * b applies b first.</summary>
    public struct Matrix4x4
    {
        N.Matrix4x4 m; // m.M11 is row 0, column 0; the translation is in the last column

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) => new Matrix4x4 { m = a.m * b.m };

        internal static Matrix4x4 identity => new Matrix4x4 { m = N.Matrix4x4.Identity };

        internal Matrix4x4 inverse
        {
            get { N.Matrix4x4.Invert(m, out var r); return new Matrix4x4 { m = r }; }
        }

        internal Vector3 MultiplyPoint(Vector3 p) => MultiplyVector(p) + new Vector3(m.M14, m.M24, m.M34);

        internal Vector3 MultiplyVector(Vector3 v) => new Vector3(
            m.M11 * v.x + m.M12 * v.y + m.M13 * v.z,
            m.M21 * v.x + m.M22 * v.y + m.M23 * v.z,
            m.M31 * v.x + m.M32 * v.y + m.M33 * v.z);

        /// <summary>Translation * rotation * scale.</summary>
        internal static Matrix4x4 TRS(Vector3 t, Quaternion q, Vector3 s)
        {
            Vector3 c0 = q * new Vector3(s.x, 0, 0), c1 = q * new Vector3(0, s.y, 0), c2 = q * new Vector3(0, 0, s.z);
            return new Matrix4x4 { m = new N.Matrix4x4(c0.x, c1.x, c2.x, t.x, c0.y, c1.y, c2.y, t.y, c0.z, c1.z, c2.z, t.z, 0, 0, 0, 1) };
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Bounds
    {
        internal Vector3 center;
        public Vector3 size;
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);

        /// <summary>Rounds to the nearest whole number; halves go to the even one.</summary>
        public static float Round(float f) => MathF.Round(f);
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        /// <summary>A float from min to max, both included.</summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);

        /// <summary>An int from min up to max, max excluded.</summary>
        public static int Range(int min, int max) => max > min ? random.Next(min, max) : min;
    }
}
