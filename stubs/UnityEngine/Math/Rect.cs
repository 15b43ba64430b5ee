// Stand-in for UnityEngine.Rect (Unity's formulas, no engine): position (x, y) and size.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Rect : IEquatable<Rect>, IFormattable
    {
        [SerializeField] float m_XMin;
        [SerializeField] float m_YMin;
        [SerializeField] float m_Width;
        [SerializeField] float m_Height;

        public Rect(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }
        public Rect(Rect source) : this(source.m_XMin, source.m_YMin, source.m_Width, source.m_Height) { }

        public static Rect zero => new Rect(0f, 0f, 0f, 0f);

        /// <summary>
        /// In this stub x, y, width, height and the min and max edges are read-only; in Unity each
        /// of them also has a setter.
        /// </summary>
        public float x => m_XMin;
        public float y => m_YMin;
        public float width => m_Width;
        public float height => m_Height;

        public Vector2 size => new Vector2(m_Width, m_Height);

        public Vector2 min => new Vector2(xMin, yMin);

        public float xMin => m_XMin;
        public float yMin => m_YMin;
        public float xMax => m_Width + m_XMin;
        public float yMax => m_Height + m_YMin;

        public static bool operator ==(Rect lhs, Rect rhs) => lhs.x == rhs.x && lhs.y == rhs.y && lhs.width == rhs.width && lhs.height == rhs.height;
        public static bool operator !=(Rect lhs, Rect rhs) => !(lhs == rhs);

        public override bool Equals(object other) => other is Rect r && Equals(r);
        public bool Equals(Rect other) => x.Equals(other.x) && y.Equals(other.y) && width.Equals(other.width) && height.Equals(other.height);
        public override int GetHashCode() => x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1);

        public override string ToString() => ToString(null, null);

        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (string.IsNullOrEmpty(format)) format = "F2";
            formatProvider ??= CultureInfo.InvariantCulture.NumberFormat;
            return string.Format("(x:{0}, y:{1}, width:{2}, height:{3})", x.ToString(format, formatProvider), y.ToString(format, formatProvider),
                width.ToString(format, formatProvider), height.ToString(format, formatProvider));
        }
    }
}
