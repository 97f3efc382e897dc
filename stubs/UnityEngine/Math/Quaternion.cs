// Stand-in for UnityEngine.Quaternion: unit-quaternion rotations with Unity's Euler order (Z, then X, then Y) and degrees.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            axis.Normalize();
            float half = angle * Mathf.Deg2Rad * 0.5f;
            float s = (float)Math.Sin(half);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        // Rotates by z about the z axis, then x about the x axis, then y about the y axis.
        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        // Each angle in 0..360, as Unity reports them.
        public Vector3 eulerAngles
        {
            get
            {
                Quaternion q = normalized;
                double x = q.x, y = q.y, z = q.z, w = q.w;
                double m00 = 1 - 2 * (y * y + z * z);
                double m02 = 2 * (x * z + w * y);
                double m10 = 2 * (x * y + w * z);
                double m11 = 1 - 2 * (x * x + z * z);
                double m12 = 2 * (y * z - w * x);
                double m20 = 2 * (x * z - w * y);
                double m22 = 1 - 2 * (x * x + y * y);
                double ex = Math.Asin(Math.Clamp(-m12, -1, 1));
                double ey, ez;
                if (Math.Abs(m12) < 0.9999)
                {
                    ey = Math.Atan2(m02, m22);
                    ez = Math.Atan2(m10, m11);
                }
                else
                {
                    // Gimbal lock: x is +-90, so only y - z (or y + z) is defined; put it all in y.
                    ey = Math.Atan2(-m20, m00);
                    ez = 0;
                }
                return new Vector3(WrapDegrees(ex), WrapDegrees(ey), WrapDegrees(ez));
            }
            set { this = Euler(value); }
        }

        // In 0..360; float noise round a whole degree (359.99997, 180.00002) reads as that degree.
        private static float WrapDegrees(double radians)
        {
            double d = radians * 180.0 / Math.PI;
            d -= Math.Floor(d / 360.0) * 360.0;
            double whole = Math.Round(d);
            // Snapping a reading to the whole degree within 0.001 of it is this stub's own step;
            // Unity's eulerAngles does not round to whole degrees.
            if (Math.Abs(d - whole) < 1e-3)
            {
                d = whole;
            }
            return d >= 360.0 ? 0f : (float)d;
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 axis = Vector3.Cross(fromDirection, toDirection);
            float angle = Vector3.Angle(fromDirection, toDirection);
            if (axis.sqrMagnitude < 1e-12f)
            {
                if (angle < 90f) return identity;
                // Opposite directions: turn half round any axis square to "from" (z for vectors in the XY plane).
                axis = Vector3.Cross(fromDirection, Vector3.right);
                if (axis.sqrMagnitude < 1e-12f) axis = Vector3.Cross(fromDirection, Vector3.up);
            }
            return AngleAxis(angle, axis);
        }

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static float Angle(Quaternion a, Quaternion b)
        {
            float dot = Math.Min(Math.Abs(Dot(a, b)), 1f);
            return dot > 0.999999f ? 0f : (float)Math.Acos(dot) * 2f * Mathf.Rad2Deg;
        }

        public Quaternion normalized
        {
            get
            {
                float m = (float)Math.Sqrt(Dot(this, this));
                // Any quaternion shorter than 1e-6 becomes identity here. Unity's normalize falls
                // back to identity only below Mathf.Epsilon, a far smaller length, and divides
                // through otherwise.
                return m < 1e-6f ? identity : new Quaternion(x / m, y / m, z / m, w / m);
            }
        }

        public void Normalize() { this = normalized; }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));

        public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            if (Dot(a, b) < 0) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            return new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t,
                a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t).normalized;
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));

        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            float dot = Dot(a, b);
            if (dot < 0)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                dot = -dot;
            }
            if (dot > 0.9995f) return LerpUnclamped(a, b, t);
            double theta = Math.Acos(dot);
            float wa = (float)(Math.Sin((1 - t) * theta) / Math.Sin(theta));
            float wb = (float)(Math.Sin(t * theta) / Math.Sin(theta));
            return new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb,
                a.z * wa + b.z * wb, a.w * wa + b.w * wb).normalized;
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        // Rotates the point: v + 2w(u x v) + 2u x (u x v), u being the vector part.
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = 2f * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }

        public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

        public bool Equals(Quaternion other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        public override bool Equals(object other) => other is Quaternion q && Equals(q);
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
    }
}
