// Stand-in for UnityEngine.Bounds (Unity's formulas, no engine): an axis-aligned box kept as centre
// and extents (half the size), in the fields Unity serializes (m_Center, m_Extent).
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Only Encapsulate(Vector3) is here; Unity's Contains, Intersects, Expand and
    /// Encapsulate(Bounds) are absent from this stub.
    /// </summary>
    [Serializable]
    public struct Bounds : IEquatable<Bounds>, IFormattable
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Extent;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extent = size * 0.5f;
        }

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Extent * 2f; set => m_Extent = value * 0.5f; }
        public Vector3 extents { get => m_Extent; set => m_Extent = value; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            extents = (max - min) * 0.5f;
            center = min + extents;
        }

        public void Encapsulate(Vector3 point) => SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));

        public static bool operator ==(Bounds lhs, Bounds rhs) => lhs.center == rhs.center && lhs.extents == rhs.extents;
        public static bool operator !=(Bounds lhs, Bounds rhs) => !(lhs == rhs);

        public override bool Equals(object other) => other is Bounds b && Equals(b);
        public bool Equals(Bounds other) => center.Equals(other.center) && extents.Equals(other.extents);
        public override int GetHashCode() => center.GetHashCode() ^ (extents.GetHashCode() << 2);

        public override string ToString() => ToString(null, null);

        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (string.IsNullOrEmpty(format)) format = "F2";
            formatProvider ??= CultureInfo.InvariantCulture.NumberFormat;
            return string.Format("Center: {0}, Extents: {1}", m_Center.ToString(format, formatProvider), m_Extent.ToString(format, formatProvider));
        }
    }
}
