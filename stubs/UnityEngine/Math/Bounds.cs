// Stand-in for UnityEngine.Bounds (Unity's formulas, no engine): an axis-aligned box kept as centre
// and extents (half the size), in the fields Unity serializes (m_Center, m_Extent).
using System;
using System.Globalization;

namespace UnityEngine
{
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
        public Vector3 min { get => center - extents; set => SetMinMax(value, max); }
        public Vector3 max { get => center + extents; set => SetMinMax(min, value); }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            extents = (max - min) * 0.5f;
            center = min + extents;
        }

        public void Encapsulate(Vector3 point) => SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.center - bounds.extents);
            Encapsulate(bounds.center + bounds.extents);
        }

        public void Expand(float amount)
        {
            amount *= 0.5f;
            extents += new Vector3(amount, amount, amount);
        }

        public void Expand(Vector3 amount) => extents += amount * 0.5f;

        public bool Intersects(Bounds bounds) =>
            min.x <= bounds.max.x && max.x >= bounds.min.x &&
            min.y <= bounds.max.y && max.y >= bounds.min.y &&
            min.z <= bounds.max.z && max.z >= bounds.min.z;

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }

        public Vector3 ClosestPoint(Vector3 point) => Vector3.Min(Vector3.Max(point, min), max);

        public float SqrDistance(Vector3 point) => (ClosestPoint(point) - point).sqrMagnitude;

        public bool IntersectRay(Ray ray) => IntersectRay(ray, out _);

        // Slab method: the ray's entry and exit distances through the three pairs of faces; the
        // distance is the entry (negative when the ray starts inside).
        public bool IntersectRay(Ray ray, out float distance)
        {
            distance = 0f;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            Vector3 toCenter = m_Center - ray.origin, direction = ray.direction;
            for (int i = 0; i < 3; i++)
            {
                float f = 1f / direction[i];
                float t0 = (toCenter[i] + m_Extent[i]) * f;
                float t1 = (toCenter[i] - m_Extent[i]) * f;
                if (t0 > t1) { float temp = t0; t0 = t1; t1 = temp; }
                if (t0 > tMin) tMin = t0;
                if (t1 < tMax) tMax = t1;
                if (tMin > tMax || tMax < 0f) return false;
            }
            distance = tMin;
            return true;
        }

        public static bool operator ==(Bounds lhs, Bounds rhs) => lhs.center == rhs.center && lhs.extents == rhs.extents;
        public static bool operator !=(Bounds lhs, Bounds rhs) => !(lhs == rhs);

        public override bool Equals(object other) => other is Bounds b && Equals(b);
        public bool Equals(Bounds other) => center.Equals(other.center) && extents.Equals(other.extents);
        public override int GetHashCode() => center.GetHashCode() ^ (extents.GetHashCode() << 2);

        public override string ToString() => ToString(null, null);
        public string ToString(string format) => ToString(format, null);

        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (string.IsNullOrEmpty(format)) format = "F2";
            formatProvider ??= CultureInfo.InvariantCulture.NumberFormat;
            return string.Format("Center: {0}, Extents: {1}", m_Center.ToString(format, formatProvider), m_Extent.ToString(format, formatProvider));
        }
    }
}
