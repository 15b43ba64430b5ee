// Stand-in for UnityEngine.Object: names, the Unity null check, Destroy at the end of the frame,
// Instantiate (a clone of a GameObject with its components and their serialized fields),
// DontDestroyOnLoad and FindObjectOfType(s).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int instanceId = ++nextId;
        string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get => objectName ?? "";
            set => objectName = value;
        }

        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>
        /// Two different destroyed objects are unequal here, because only a null argument counts as
        /// equal to a destroyed one; in Unity, Equals treats both as null and returns true.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && destroyed);

        public override int GetHashCode() => instanceId;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0f) EngineLoop.DestroyLater(obj, t);
            else EngineLoop.MarkForDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keptOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, null, null, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Clone(original, parent, null, null, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Clone(original, null, position, rotation, true);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Clone(original, parent, position, rotation, true);
        public static Object Instantiate(Object original) => Clone(original, null, null, null, false);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, null, null, false);

        static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldPositionStays)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneGameObject(go, parent, position, rotation, worldPositionStays);
            if (original is Component c)
            {
                GameObject clone = CloneGameObject(c.gameObject, parent, position, rotation, worldPositionStays);
                int index = c.gameObject.components.IndexOf(c);
                return clone.components[index];
            }
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            SerializedFields.CopyFields(original, copy, null);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneGameObject(GameObject original, Transform parent, Vector3? position, Quaternion? rotation, bool worldPositionStays)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = CopyHierarchy(original, map);
            clone.name = original.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                    SerializedFields.CopyFields(from, pair.Value, map);
            }
            Transform t = clone.transform;
            if (parent != null) t.SetParent(parent, worldPositionStays && position == null);
            if (position != null)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            EngineLoop.Awaken(clone);
            return clone;
        }

        static GameObject CopyHierarchy(GameObject original, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(original.name, original.transform is RectTransform);
            EngineLoop.Register(clone);
            clone.selfActive = original.activeSelf;
            clone.tag = original.tag;
            clone.layer = original.layer;
            map[original] = clone;
            Transform ot = original.transform, ct = clone.transform;
            map[ot] = ct;
            ct.CopyLocal(ot);
            foreach (Component c in original.components)
            {
                if (c is Transform) continue;
                Component copy = clone.AddComponentDeferred(c.GetType());
                map[c] = copy;
            }
            foreach (Transform child in ot.children.ToList())
            {
                GameObject childClone = CopyHierarchy(child.gameObject, map);
                childClone.transform.SetParentLocal(ct);
            }
            return clone;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);
        public static Object FindObjectOfType(Type type, bool includeInactive) => Find(type, includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Find(typeof(T), false).Cast<T>().ToArray();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Find(typeof(T), includeInactive).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => Find(type, false).ToArray();

        static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            foreach (GameObject go in EngineLoop.AllGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c)) yield return c;
                }
            }
        }
    }
}
