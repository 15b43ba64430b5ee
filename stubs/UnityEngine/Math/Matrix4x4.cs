// Stand-in for UnityEngine.Matrix4x4 (Unity's formulas, no engine): column vectors, m[row, column],
// the flat index running down the columns.
using System;

namespace UnityEngine
{
    /// <summary>
    /// This stub has no identity, multiplication operators, TRS, MultiplyPoint or inverse, and a
    /// new Matrix4x4 is all zeros, so callers must set fields themselves or use Perspective and
    /// Ortho.
    /// </summary>
    [Serializable]
    public struct Matrix4x4
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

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

        public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar) => new Matrix4x4
        {
            m00 = 2f / (right - left), m03 = -(right + left) / (right - left),
            m11 = 2f / (top - bottom), m13 = -(top + bottom) / (top - bottom),
            m22 = -2f / (zFar - zNear), m23 = -(zFar + zNear) / (zFar - zNear), m33 = 1f,
        };
    }
}
