// Stand-in for UnityEngine's colliders and Physics queries: rays against box colliders in world
// space (the collider's box in its object's local space), nearest hit first; RaycastNonAlloc, whose
// order Unity leaves undefined, in the order the colliders are found. No physics solver.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            // A box scaled to nothing (a closed menu) gives no distance (NaN): no hit, as in Unity.
            if (!Intersect(ray, out float d, out Vector3 n) || !(d <= maxDistance)) return false;
            hitInfo = new RaycastHit { m_Collider = this, point = ray.GetPoint(d), distance = d, normal = n };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                Vector3 e = size * 0.5f;
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }

        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformVector(ray.direction);
            Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
            // tMin starts at 0, so a ray whose origin is inside the box hits at distance 0 with a
            // zero normal; Unity's raycasts do not detect a collider the ray starts inside.
            float tMin = 0f, tMax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tMin) { tMin = t1; axis = i; }
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            Vector3 localHit = o + d * tMin;
            distance = Vector3.Distance(ray.origin, transform.TransformPoint(localHit));
            if (axis >= 0)
            {
                Vector3 n = Vector3.zero;
                n[axis] = d[axis] > 0 ? -1f : 1f;
                normal = transform.TransformDirection(n).normalized;
            }
            return true;
        }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => m_Collider;
        /// <summary>
        /// This stub always gives the collider's own transform; Unity gives the transform of the
        /// attached Rigidbody when there is one.
        /// </summary>
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        static List<RaycastHit> All(Ray ray, float maxDistance, int layerMask, bool nearestFirst = true)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.Raycast(ray, out RaycastHit hit, maxDistance)) hits.Add(hit);
            }
            return nearestFirst ? hits.OrderBy(h => h.distance).ToList() : hits;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = All(ray, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            All(ray, maxDistance, layerMask).ToArray();

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = All(ray, maxDistance, layerMask, false);
            int n = Mathf.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }
    }
}
