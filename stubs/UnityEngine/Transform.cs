// Stand-in for UnityEngine.Transform: the parent chain, local and world position, rotation and
// scale, sibling order and child lookup.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        protected Vector3 m_LocalPosition;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        public virtual Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set => m_LocalRotation = value;
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        // A root canvas in screen space has its world pose driven by the screen (and its camera).
        internal virtual bool DrivenPose(out Vector3 pos, out Quaternion rot, out Vector3 scale)
        {
            pos = default;
            rot = default;
            scale = default;
            return false;
        }

        public Vector3 position
        {
            get
            {
                if (DrivenPose(out Vector3 p, out _, out _)) return p;
                return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            }
            set
            {
                if (!DrivenPose(out _, out _, out _))
                    localPosition = parentTransform == null ? value : parentTransform.Unscale(Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position), Div);
            }
        }

        public Quaternion rotation
        {
            get
            {
                if (DrivenPose(out _, out Quaternion r, out _)) return r;
                return parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            }
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale
        {
            get
            {
                if (DrivenPose(out _, out _, out Vector3 driven)) return driven;
                Vector3 s = localScale;
                // Multiplies scales axis by axis and ignores rotation. Unity derives lossyScale
                // from the world matrix, so under a rotated parent with non-uniform scale the two
                // give different results.
                return parentTransform == null ? s : Vector3.Scale(s, parentTransform.lossyScale);
            }
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this) return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            SetParentLocal(p);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool nowActive = gameObject.activeInHierarchy;
            if (wasActive != nowActive) EngineLoop.ActiveChanged(gameObject, nowActive);
        }

        static float Div(float a, float b) => b == 0f ? a : a / b;

        internal void SetParentLocal(Transform p)
        {
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (p != null) gameObject.keptOnLoad = false;
        }

        internal virtual void CopyLocal(Transform other)
        {
            m_LocalPosition = other.m_LocalPosition;
            m_LocalRotation = other.m_LocalRotation;
            m_LocalScale = other.m_LocalScale;
        }

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// A root always reports 0 here, and SetSiblingIndex on a root does nothing. In Unity, root
        /// objects keep an order among the scene's roots.
        /// </summary>
        public int GetSiblingIndex() => parentTransform == null ? 0 : parentTransform.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null) return;
            List<Transform> list = parentTransform.children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parentTransform)
                if (t == p) return true;
            return false;
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.Find(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }

        internal static string PathOf(Transform t) => t.parentTransform == null ? t.name : PathOf(t.parentTransform) + "/" + t.name;

        public Vector3 TransformPoint(Vector3 p) => rotation * Vector3.Scale(lossyScale, p) + position;
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        // A scale of 0 has no inverse: the point lands at infinity or NaN, so a box scaled to nothing is
        // not hit. A position set under a collapsed parent keeps its value on that axis.
        public Vector3 InverseTransformPoint(Vector3 p) => Unscale(Quaternion.Inverse(rotation) * (p - position), (a, b) => a / b);

        Vector3 Unscale(Vector3 local, System.Func<float, float, float> div)
        {
            Vector3 s = lossyScale;
            return new Vector3(div(local.x, s.x), div(local.y, s.y), div(local.z, s.z));
        }

        public Vector3 InverseTransformVector(Vector3 v) => Unscale(Quaternion.Inverse(rotation) * v, (a, b) => a / b);

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }

        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, worldUp);
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }
}
