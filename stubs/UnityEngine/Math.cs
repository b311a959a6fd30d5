// Stand-in for the Unity engine: vectors, quaternions (handed on to System.Numerics), Mathf, Color,
// Rect, Ray and a seeded Random, so that a run is the same every time.
using System;
using System.Globalization;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => Vector3.Lerp(a, b, t);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);

        public float magnitude => N.Vector3.Distance(N.Vector3.Zero, this);

        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public void Normalize() => this = normalized;

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp(t, 0f, 1f);

        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        internal static Vector3 Inverse(Vector3 v) => new Vector3(1f / v.x, 1f / v.y, 1f / v.z);

        /// <summary>
        /// A critically damped spring toward the target over about smoothTime seconds, per axis, that
        /// never overshoots (the closed form of Game Programming Gems 4, chapter 1.10).
        /// </summary>
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
        {
            float dt = Time.deltaTime;
            return new Vector3(
                Damp(current.x, target.x, ref currentVelocity.x, smoothTime, dt),
                Damp(current.y, target.y, ref currentVelocity.y, smoothTime, dt),
                Damp(current.z, target.z, ref currentVelocity.z, smoothTime, dt));
        }

        static float Damp(float current, float target, ref float velocity, float smoothTime, float dt)
        {
            float omega = 2f / smoothTime;
            float x = omega * dt;
            float decay = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float change = current - target;
            float temp = (velocity + omega * change) * dt;
            velocity = (velocity - omega * temp) * decay;
            float output = target + (change + temp) * decay;
            if (target - current > 0f == output > target)
            {
                output = target;
                velocity = 0f;
            }
            return output;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public static implicit operator N.Vector3(Vector3 v) => new N.Vector3(v.x, v.y, v.z);
        public static implicit operator Vector3(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Quaternion
    {
        const float Degrees = 180f / MathF.PI;
        N.Quaternion q;

        Quaternion(N.Quaternion q)
        {
            this.q = q;
        }

        public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

        /// <summary>
        /// Rotates about z, then x, then y, in degrees.
        /// </summary>
        public static Quaternion Euler(Vector3 euler) => new Quaternion(N.Quaternion.CreateFromYawPitchRoll(euler.y / Degrees, euler.x / Degrees, euler.z / Degrees));

        /// <summary>
        /// Forward along the given direction, up as near to world up as it can be; straight up or
        /// down keeps world x as right.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            if (forward.magnitude < 1e-5f)
                return identity;
            N.Vector3 f = N.Vector3.Normalize(forward);
            N.Vector3 right = N.Vector3.Cross(N.Vector3.UnitY, f);
            right = right.LengthSquared() < 1e-10f ? N.Vector3.UnitX : N.Vector3.Normalize(right);
            N.Vector3 up = N.Vector3.Cross(f, right);
            var m = new N.Matrix4x4(right.X, right.Y, right.Z, 0f, up.X, up.Y, up.Z, 0f, f.X, f.Y, f.Z, 0f, 0f, 0f, 0f, 1f);
            return new Quaternion(N.Quaternion.CreateFromRotationMatrix(m));
        }

        /// <summary>
        /// The angles that Euler takes, each in 0 to 360.
        /// </summary>
        public Vector3 eulerAngles
        {
            get
            {
                float x = q.X, y = q.Y, z = q.Z, w = q.W;
                float sinX = Math.Clamp(2f * (w * x - y * z), -1f, 1f);
                Vector3 e = MathF.Abs(sinX) > 0.99999f
                    ? new Vector3(MathF.Asin(sinX), MathF.Atan2(2f * (w * y - x * z), 1f - 2f * (y * y + z * z)), 0f)
                    : new Vector3(MathF.Asin(sinX), MathF.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y)), MathF.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z)));
                return new Vector3(Wrap(e.x * Degrees), Wrap(e.y * Degrees), Wrap(e.z * Degrees));
            }
        }

        static float Wrap(float angle) => (angle % 360f + 360f) % 360f;

        public static Quaternion Inverse(Quaternion a) => new Quaternion(N.Quaternion.Inverse(a.q));

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => new Quaternion(N.Quaternion.Lerp(a.q, b.q, Mathf.Clamp(t, 0f, 1f)));

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
        public static Vector3 operator *(Quaternion a, Vector3 v) => N.Vector3.Transform(v, a.q);

        // Equal when they rotate alike: their dot product is within a millionth of 1.
        public static bool operator ==(Quaternion a, Quaternion b) => N.Quaternion.Dot(a.q, b.q) > 0.999999f;
        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

        public override bool Equals(object other) => other is Quaternion o && this == o;
        public override int GetHashCode() => q.GetHashCode();
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0f, 1f);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1f, 0f, 0f);
        public static Color green => new Color(0f, 1f, 0f);
        public static Color yellow => new Color(1f, 0.92f, 0.016f);
        public static Color white => new Color(1f, 1f, 1f);

        /// <summary>
        /// Prints hex such as "#FF0000FF" for red; Unity's Color.ToString gives "RGBA(1.000, 0.000,
        /// 0.000, 1.000)" instead.
        /// </summary>
        public override string ToString() => $"#{Byte(r)}{Byte(g)}{Byte(b)}{Byte(a)}";

        static string Byte(float channel) => ((int)MathF.Round(Math.Clamp(channel, 0f, 1f) * 255f)).ToString("X2");
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public static class Random
    {
        /// <summary>
        /// Seeded with 0 here and again by Reset, so every run draws the same sequence; Unity's
        /// generator starts from a different seed on each run.
        /// </summary>
        static System.Random random = new System.Random(0);

        /// <summary>
        /// NextDouble is below 1, so max is never returned; Unity's float Range includes both ends.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);

        internal static void Reset() => random = new System.Random(0);
    }
}
