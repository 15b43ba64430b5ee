// Stand-in for UnityEngine.Matrix4x4 (Unity's formulas, no engine): column vectors, m[row, column],
// the flat index running down the columns.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Matrix4x4 : IEquatable<Matrix4x4>, IFormattable
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3)
        {
            m00 = column0.x; m01 = column1.x; m02 = column2.x; m03 = column3.x;
            m10 = column0.y; m11 = column1.y; m12 = column2.y; m13 = column3.y;
            m20 = column0.z; m21 = column1.z; m22 = column2.z; m23 = column3.z;
            m30 = column0.w; m31 = column1.w; m32 = column2.w; m33 = column3.w;
        }

        public float this[int row, int column]
        {
            get => this[row + column * 4];
            set => this[row + column * 4] = value;
        }

        public float this[int index]
        {
            get => index switch
            {
                0 => m00, 1 => m10, 2 => m20, 3 => m30,
                4 => m01, 5 => m11, 6 => m21, 7 => m31,
                8 => m02, 9 => m12, 10 => m22, 11 => m32,
                12 => m03, 13 => m13, 14 => m23, 15 => m33,
                _ => throw new IndexOutOfRangeException("Invalid matrix index!")
            };
            set
            {
                switch (index)
                {
                    case 0: m00 = value; break;
                    case 1: m10 = value; break;
                    case 2: m20 = value; break;
                    case 3: m30 = value; break;
                    case 4: m01 = value; break;
                    case 5: m11 = value; break;
                    case 6: m21 = value; break;
                    case 7: m31 = value; break;
                    case 8: m02 = value; break;
                    case 9: m12 = value; break;
                    case 10: m22 = value; break;
                    case 11: m32 = value; break;
                    case 12: m03 = value; break;
                    case 13: m13 = value; break;
                    case 14: m23 = value; break;
                    case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
        }

        public static Matrix4x4 zero => new Matrix4x4();
        public static Matrix4x4 identity => new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f };
        public bool isIdentity => this == identity;

        public Vector4 GetColumn(int index) => new Vector4(this[0, index], this[1, index], this[2, index], this[3, index]);
        public Vector4 GetRow(int index) => new Vector4(this[index, 0], this[index, 1], this[index, 2], this[index, 3]);

        public void SetColumn(int index, Vector4 column)
        {
            this[0, index] = column.x; this[1, index] = column.y; this[2, index] = column.z; this[3, index] = column.w;
        }

        public void SetRow(int index, Vector4 row)
        {
            this[index, 0] = row.x; this[index, 1] = row.y; this[index, 2] = row.z; this[index, 3] = row.w;
        }

        public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            Matrix4x4 res = new Matrix4x4();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    res[r, c] = lhs[r, 0] * rhs[0, c] + lhs[r, 1] * rhs[1, c] + lhs[r, 2] * rhs[2, c] + lhs[r, 3] * rhs[3, c];
            return res;
        }

        public static Vector4 operator *(Matrix4x4 lhs, Vector4 vector) => new Vector4(
            lhs.m00 * vector.x + lhs.m01 * vector.y + lhs.m02 * vector.z + lhs.m03 * vector.w,
            lhs.m10 * vector.x + lhs.m11 * vector.y + lhs.m12 * vector.z + lhs.m13 * vector.w,
            lhs.m20 * vector.x + lhs.m21 * vector.y + lhs.m22 * vector.z + lhs.m23 * vector.w,
            lhs.m30 * vector.x + lhs.m31 * vector.y + lhs.m32 * vector.z + lhs.m33 * vector.w);

        public static bool operator ==(Matrix4x4 lhs, Matrix4x4 rhs) =>
            lhs.GetColumn(0) == rhs.GetColumn(0) && lhs.GetColumn(1) == rhs.GetColumn(1)
            && lhs.GetColumn(2) == rhs.GetColumn(2) && lhs.GetColumn(3) == rhs.GetColumn(3);

        public static bool operator !=(Matrix4x4 lhs, Matrix4x4 rhs) => !(lhs == rhs);

        public Vector3 MultiplyPoint(Vector3 point)
        {
            Vector3 res = MultiplyPoint3x4(point);
            float w = m30 * point.x + m31 * point.y + m32 * point.z + m33;
            w = 1f / w;
            return new Vector3(res.x * w, res.y * w, res.z * w);
        }

        public Vector3 MultiplyPoint3x4(Vector3 point) => new Vector3(
            m00 * point.x + m01 * point.y + m02 * point.z + m03,
            m10 * point.x + m11 * point.y + m12 * point.z + m13,
            m20 * point.x + m21 * point.y + m22 * point.z + m23);

        public Vector3 MultiplyVector(Vector3 vector) => new Vector3(
            m00 * vector.x + m01 * vector.y + m02 * vector.z,
            m10 * vector.x + m11 * vector.y + m12 * vector.z,
            m20 * vector.x + m21 * vector.y + m22 * vector.z);

        public Matrix4x4 transpose
        {
            get
            {
                Matrix4x4 res = new Matrix4x4();
                for (int r = 0; r < 4; r++)
                    for (int c = 0; c < 4; c++)
                        res[r, c] = this[c, r];
                return res;
            }
        }

        public static Matrix4x4 Transpose(Matrix4x4 m) => m.transpose;

        float Minor(int row, int column)
        {
            float[] a = new float[9];
            int n = 0;
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    if (r != row && c != column) a[n++] = this[r, c];
            return a[0] * (a[4] * a[8] - a[5] * a[7]) - a[1] * (a[3] * a[8] - a[5] * a[6]) + a[2] * (a[3] * a[7] - a[4] * a[6]);
        }

        public float determinant
        {
            get
            {
                float det = 0f;
                for (int c = 0; c < 4; c++) det += ((c & 1) == 0 ? 1f : -1f) * this[0, c] * Minor(0, c);
                return det;
            }
        }

        public static float Determinant(Matrix4x4 m) => m.determinant;

        // The adjugate divided by the determinant; a singular matrix gives the zero matrix, as in Unity.
        public Matrix4x4 inverse
        {
            get
            {
                float det = determinant;
                if (det == 0f || float.IsNaN(det) || float.IsInfinity(det)) return zero;
                Matrix4x4 res = new Matrix4x4();
                for (int r = 0; r < 4; r++)
                    for (int c = 0; c < 4; c++)
                        res[c, r] = (((r + c) & 1) == 0 ? 1f : -1f) * Minor(r, c) / det;
                return res;
            }
        }

        public static Matrix4x4 Inverse(Matrix4x4 m) => m.inverse;

        public static Matrix4x4 Translate(Vector3 vector)
        {
            Matrix4x4 m = identity;
            m.m03 = vector.x; m.m13 = vector.y; m.m23 = vector.z;
            return m;
        }

        public static Matrix4x4 Scale(Vector3 vector) => new Matrix4x4 { m00 = vector.x, m11 = vector.y, m22 = vector.z, m33 = 1f };

        public static Matrix4x4 Rotate(Quaternion q)
        {
            float x = q.x * 2f, y = q.y * 2f, z = q.z * 2f;
            float xx = q.x * x, yy = q.y * y, zz = q.z * z;
            float xy = q.x * y, xz = q.x * z, yz = q.y * z;
            float wx = q.w * x, wy = q.w * y, wz = q.w * z;
            Matrix4x4 m;
            m.m00 = 1f - (yy + zz); m.m10 = xy + wz; m.m20 = xz - wy; m.m30 = 0f;
            m.m01 = xy - wz; m.m11 = 1f - (xx + zz); m.m21 = yz + wx; m.m31 = 0f;
            m.m02 = xz + wy; m.m12 = yz - wx; m.m22 = 1f - (xx + yy); m.m32 = 0f;
            m.m03 = 0f; m.m13 = 0f; m.m23 = 0f; m.m33 = 1f;
            return m;
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Matrix4x4 m = Rotate(q);
            m.m00 *= s.x; m.m10 *= s.x; m.m20 *= s.x;
            m.m01 *= s.y; m.m11 *= s.y; m.m21 *= s.y;
            m.m02 *= s.z; m.m12 *= s.z; m.m22 *= s.z;
            m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
            return m;
        }

        public void SetTRS(Vector3 pos, Quaternion q, Vector3 s) => this = TRS(pos, q, s);

        public Quaternion rotation
        {
            get
            {
                Vector3 x = new Vector3(m00, m10, m20).normalized;
                Vector3 y = new Vector3(m01, m11, m21).normalized;
                Vector3 z = new Vector3(m02, m12, m22).normalized;
                return Quaternion.FromBasis(x, y, z);
            }
        }

        public Vector3 lossyScale => new Vector3(new Vector3(m00, m10, m20).magnitude, new Vector3(m01, m11, m21).magnitude, new Vector3(m02, m12, m22).magnitude);

        public static Matrix4x4 LookAt(Vector3 from, Vector3 to, Vector3 up) =>
            TRS(from, Quaternion.LookRotation(to - from, up), Vector3.one);

        public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
        {
            float cotangent = 1f / (float)Math.Tan(fov * Mathf.Deg2Rad * 0.5f);
            float deltaZ = zNear - zFar;
            return new Matrix4x4
            {
                m00 = cotangent / aspect, m11 = cotangent,
                m22 = (zFar + zNear) / deltaZ, m23 = 2f * zNear * zFar / deltaZ, m32 = -1f,
            };
        }

        public static Matrix4x4 Frustum(float left, float right, float bottom, float top, float zNear, float zFar) => new Matrix4x4
        {
            m00 = 2f * zNear / (right - left), m02 = (right + left) / (right - left),
            m11 = 2f * zNear / (top - bottom), m12 = (top + bottom) / (top - bottom),
            m22 = -(zFar + zNear) / (zFar - zNear), m23 = -(2f * zFar * zNear) / (zFar - zNear), m32 = -1f,
        };

        public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar) => new Matrix4x4
        {
            m00 = 2f / (right - left), m03 = -(right + left) / (right - left),
            m11 = 2f / (top - bottom), m13 = -(top + bottom) / (top - bottom),
            m22 = -2f / (zFar - zNear), m23 = -(zFar + zNear) / (zFar - zNear), m33 = 1f,
        };

        public override bool Equals(object other) => other is Matrix4x4 m && Equals(m);

        public bool Equals(Matrix4x4 other)
        {
            for (int i = 0; i < 16; i++) if (!this[i].Equals(other[i])) return false;
            return true;
        }

        public override int GetHashCode() =>
            GetColumn(0).GetHashCode() ^ (GetColumn(1).GetHashCode() << 2) ^ (GetColumn(2).GetHashCode() >> 2) ^ (GetColumn(3).GetHashCode() >> 1);

        public override string ToString() => ToString(null, null);
        public string ToString(string format) => ToString(format, null);

        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (string.IsNullOrEmpty(format)) format = "F5";
            formatProvider ??= CultureInfo.InvariantCulture.NumberFormat;
            string text = "";
            for (int r = 0; r < 4; r++)
                text += string.Format("{0}\t{1}\t{2}\t{3}\n", this[r, 0].ToString(format, formatProvider), this[r, 1].ToString(format, formatProvider),
                    this[r, 2].ToString(format, formatProvider), this[r, 3].ToString(format, formatProvider));
            return text;
        }
    }
}
