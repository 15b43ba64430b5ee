// Stand-in for UnityEngine.Quaternion (Unity's formulas, no engine): Euler angles in degrees, applied
// in Unity's order (z, then x, then y).
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Lerp, Angle, RotateTowards, normalized and single-argument LookRotation are not in
    /// this stub.
    /// </summary>
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>, IFormattable
    {
        public const float kEpsilon = 0.000001f;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public float this[int index]
        {
            get => index switch { 0 => x, 1 => y, 2 => z, 3 => w, _ => throw new IndexOutOfRangeException("Invalid Quaternion index!") };
            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    case 3: w = value; break;
                    default: throw new IndexOutOfRangeException("Invalid Quaternion index!");
                }
            }
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs) => new Quaternion(
            lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
            lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
            lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
            lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float x = rotation.x * 2f, y = rotation.y * 2f, z = rotation.z * 2f;
            float xx = rotation.x * x, yy = rotation.y * y, zz = rotation.z * z;
            float xy = rotation.x * y, xz = rotation.x * z, yz = rotation.y * z;
            float wx = rotation.w * x, wy = rotation.w * y, wz = rotation.w * z;
            return new Vector3(
                (1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z,
                (xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z,
                (xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z);
        }

        static bool IsEqualUsingDot(float dot) => dot > 1.0f - kEpsilon;

        public static bool operator ==(Quaternion lhs, Quaternion rhs) => IsEqualUsingDot(Dot(lhs, rhs));
        public static bool operator !=(Quaternion lhs, Quaternion rhs) => !(lhs == rhs);

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public static Quaternion Inverse(Quaternion rotation) => new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);

        public static Quaternion Normalize(Quaternion q)
        {
            float mag = (float)Math.Sqrt(Dot(q, q));
            return mag < Mathf.Epsilon ? identity : new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float mag = axis.magnitude;
            if (mag < Vector3.kEpsilon) return identity;
            float half = angle * Mathf.Deg2Rad * 0.5f;
            float s = (float)Math.Sin(half) / mag;
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        public void ToAngleAxis(out float angle, out Vector3 axis)
        {
            Quaternion q = Normalize(this);
            angle = 2f * (float)Math.Acos(Mathf.Clamp(q.w, -1f, 1f));
            if (Mathf.Approximately(angle, 0f))
                axis = Vector3.right;
            else
            {
                float div = 1f / (float)Math.Sqrt(1f - q.w * q.w);
                axis = new Vector3(q.x * div, q.y * div, q.z * div);
            }
            angle *= Mathf.Rad2Deg;
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            float hx = x * Mathf.Deg2Rad * 0.5f, hy = y * Mathf.Deg2Rad * 0.5f, hz = z * Mathf.Deg2Rad * 0.5f;
            float cx = (float)Math.Cos(hx), sx = (float)Math.Sin(hx);
            float cy = (float)Math.Cos(hy), sy = (float)Math.Sin(hy);
            float cz = (float)Math.Cos(hz), sz = (float)Math.Sin(hz);
            return new Quaternion(
                cy * sx * cz + sy * cx * sz,
                sy * cx * cz - cy * sx * sz,
                cy * cx * sz - sy * sx * cz,
                cy * cx * cz + sy * sx * sz);
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        /// <summary>
        /// This stub has only a getter; Unity's eulerAngles can also be set.
        /// </summary>
        public Vector3 eulerAngles
        {
            get
            {
                // Rows 0..2 of the rotation matrix, read back in the z, x, y order.
                float m01 = 2f * (x * y - w * z), m02 = 2f * (x * z + w * y);
                float m10 = 2f * (x * y + w * z), m11 = 1f - 2f * (x * x + z * z), m12 = 2f * (y * z - w * x);
                float m00 = 1f - 2f * (y * y + z * z), m22 = 1f - 2f * (x * x + y * y);
                Vector3 e;
                if (m12 < 0.999f)
                {
                    if (m12 > -0.999f)
                        e = new Vector3((float)Math.Asin(-m12), (float)Math.Atan2(m02, m22), (float)Math.Atan2(m10, m11));
                    else
                        e = new Vector3(Mathf.PI * 0.5f, (float)Math.Atan2(m01, m00), 0f);
                }
                else
                    e = new Vector3(-Mathf.PI * 0.5f, (float)Math.Atan2(-m01, m00), 0f);
                return MakePositive(e * Mathf.Rad2Deg);
            }
        }

        static Vector3 MakePositive(Vector3 euler)
        {
            float negativeFlip = -0.0001f * Mathf.Rad2Deg;
            float positiveFlip = 360f + negativeFlip;
            for (int i = 0; i < 3; i++)
            {
                if (euler[i] < negativeFlip) euler[i] += 360f;
                else if (euler[i] > positiveFlip) euler[i] -= 360f;
            }
            return euler;
        }

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            float mag = forward.magnitude;
            if (mag < Vector3.kEpsilon)
            {
                Debug.Log("Look rotation viewing vector is zero");
                return identity;
            }
            Vector3 zAxis = forward / mag;
            Vector3 xAxis = Vector3.Cross(upwards, zAxis);
            float xMag = xAxis.magnitude;
            if (xMag < Vector3.kEpsilon) return FromToRotation(Vector3.forward, zAxis);
            xAxis /= xMag;
            Vector3 yAxis = Vector3.Cross(zAxis, xAxis);
            return FromBasis(xAxis, yAxis, zAxis);
        }

        // The rotation whose matrix has the columns xAxis, yAxis and zAxis (Shoemake's method).
        internal static Quaternion FromBasis(Vector3 xAxis, Vector3 yAxis, Vector3 zAxis)
        {
            float[,] m =
            {
                { xAxis.x, yAxis.x, zAxis.x },
                { xAxis.y, yAxis.y, zAxis.y },
                { xAxis.z, yAxis.z, zAxis.z },
            };
            Quaternion q;
            float trace = m[0, 0] + m[1, 1] + m[2, 2];
            if (trace > 0f)
            {
                float root = (float)Math.Sqrt(trace + 1f);
                q.w = 0.5f * root;
                root = 0.5f / root;
                q.x = (m[2, 1] - m[1, 2]) * root;
                q.y = (m[0, 2] - m[2, 0]) * root;
                q.z = (m[1, 0] - m[0, 1]) * root;
            }
            else
            {
                int i = 0;
                if (m[1, 1] > m[0, 0]) i = 1;
                if (m[2, 2] > m[i, i]) i = 2;
                int j = (i + 1) % 3, k = (j + 1) % 3;
                float root = (float)Math.Sqrt(m[i, i] - m[j, j] - m[k, k] + 1f);
                q = default;
                q[i] = 0.5f * root;
                root = 0.5f / root;
                q.w = (m[k, j] - m[j, k]) * root;
                q[j] = (m[j, i] + m[i, j]) * root;
                q[k] = (m[k, i] + m[i, k]) * root;
            }
            return Normalize(q);
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 from = fromDirection.normalized, to = toDirection.normalized;
            if (from == Vector3.zero || to == Vector3.zero) return identity;
            float dot = Vector3.Dot(from, to);
            if (dot > 1f - kEpsilon) return identity;
            if (dot < -1f + kEpsilon)
            {
                Vector3 axis = Vector3.Cross(Vector3.right, from);
                if (axis.sqrMagnitude < Vector3.kEpsilon) axis = Vector3.Cross(Vector3.up, from);
                return AngleAxis(180f, axis);
            }
            Vector3 c = Vector3.Cross(from, to);
            return Normalize(new Quaternion(c.x, c.y, c.z, 1f + dot));
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));

        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            float dot = Dot(a, b);
            if (dot < 0f)
            {
                dot = -dot;
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }
            if (dot < 0.95f)
            {
                float angle = (float)Math.Acos(dot);
                float sinDiv = 1f / (float)Math.Sin(angle);
                float sinAt = (float)Math.Sin(angle * t);
                float sinAomt = (float)Math.Sin(angle * (1f - t));
                return new Quaternion(
                    (a.x * sinAomt + b.x * sinAt) * sinDiv,
                    (a.y * sinAomt + b.y * sinAt) * sinDiv,
                    (a.z * sinAomt + b.z * sinAt) * sinDiv,
                    (a.w * sinAomt + b.w * sinAt) * sinDiv);
            }
            return LerpUnclamped(a, b, t);
        }

        public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            if (Dot(a, b) < 0f) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            return Normalize(new Quaternion(a.x + t * (b.x - a.x), a.y + t * (b.y - a.y), a.z + t * (b.z - a.z), a.w + t * (b.w - a.w)));
        }

        public override bool Equals(object other) => other is Quaternion q && Equals(q);
        public bool Equals(Quaternion other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);

        public override string ToString() => ToString(null, null);

        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (string.IsNullOrEmpty(format)) format = "F5";
            formatProvider ??= CultureInfo.InvariantCulture.NumberFormat;
            return string.Format("({0}, {1}, {2}, {3})", x.ToString(format, formatProvider), y.ToString(format, formatProvider),
                z.ToString(format, formatProvider), w.ToString(format, formatProvider));
        }
    }
}
