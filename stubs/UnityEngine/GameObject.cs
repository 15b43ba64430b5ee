// Stand-in for UnityEngine.GameObject: active flags, tags, layers and the component list, with
// Awake/OnEnable/OnDisable run by the engine loop as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true;
        internal bool keptOnLoad;
        internal int sceneHandle;
        internal bool isAsset;
        Transform transformComponent;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { EngineLoop.Register(this); }

        public GameObject(string name, params Type[] componentTypes) : this(name, componentTypes.Contains(typeof(RectTransform)))
        {
            EngineLoop.Register(this);
            foreach (Type t in componentTypes)
                if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            transformComponent = rect ? new RectTransform() : new Transform();
            transformComponent.attachedObject = this;
            components.Add(transformComponent);
        }

        public GameObject gameObject => this;
        public Transform transform => transformComponent;
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept in this stub; Unity's setter accepts only layers 0 to 31 and logs an
        /// error for others.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => selfActive;

        public bool activeInHierarchy
        {
            get
            {
                if (isAsset || destroyed || !selfActive) return false;
                Transform p = transformComponent.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public Scene scene => SceneManager.SceneByHandle(transform.root.gameObject.sceneHandle);

        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool wasActive = activeInHierarchy;
            selfActive = value;
            bool nowActive = activeInHierarchy;
            if (wasActive != nowActive) EngineLoop.ActiveChanged(this, nowActive);
        }

        internal void ReplaceTransform(Transform t)
        {
            int index = components.IndexOf(transformComponent);
            t.attachedObject = this;
            t.CopyLocal(transformComponent);
            Transform parent = transformComponent.parent;
            foreach (Transform child in transformComponent.children.ToList()) child.SetParentLocal(t);
            if (parent != null)
            {
                int sibling = transformComponent.GetSiblingIndex();
                transformComponent.SetParentLocal(null);
                t.SetParentLocal(parent);
                t.SetSiblingIndex(sibling);
            }
            components[index] = t;
            transformComponent = t;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = AddComponentDeferred(type);
            if (c is Transform) return c;
            SerializedFields.InitializeFields(c, false);
            if (activeInHierarchy) EngineLoop.AwakeComponent(c);
            return c;
        }

        internal Component AddComponentDeferred(Type type)
        {
            if (type == typeof(Transform)) return transformComponent;
            if (type == typeof(RectTransform))
            {
                if (!(transformComponent is RectTransform)) ReplaceTransform(new RectTransform());
                return transformComponent;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed != null && !needed.IsAbstract && GetComponent(needed) == null) AddComponentDeferred(needed);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.attachedObject = this;
            c.name = name;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);

        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);

        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();

        public Component[] GetComponents(Type type) => components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);

        public Component GetComponentInChildren(Type type, bool includeInactive) =>
            Descendants(includeInactive).SelectMany(g => g.GetComponents(type)).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            Descendants(includeInactive).SelectMany(g => g.GetComponents(typeof(T))).Cast<T>().ToArray();

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                Component c = t.gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default;
        }

        internal IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && !isAsset) yield break;
            yield return this;
            foreach (Transform child in transform.children.ToList())
                foreach (GameObject g in child.gameObject.Descendants(includeInactive))
                    yield return g;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Send(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (GameObject go in Descendants(false).ToList()) received |= go.Send(methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        bool Send(string methodName, object value)
        {
            if (!activeInHierarchy) return false;
            bool received = false;
            foreach (MonoBehaviour m in components.OfType<MonoBehaviour>().ToList())
            {
                if (EngineLoop.FindMethod(m.GetType(), methodName) == null) continue;
                received = true;
                EngineLoop.CallMessage(m, methodName, value == null ? Array.Empty<object>() : new[] { value });
            }
            return received;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineLoop.AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (go.name == name) return go;
                if (name.Contains("/") && Transform.PathOf(go.transform).EndsWith(name.TrimStart('/'))) return go;
            }
            return null;
        }


        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        /// <summary>
        /// A tag no object carries gives an empty array here, and null from FindGameObjectWithTag;
        /// Unity throws a UnityException when the tag is not defined in the project.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            EngineLoop.AllGameObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

        /// <summary>
        /// Unity gives a primitive its shape's mesh, the default material and a matching collider
        /// (sphere, capsule, box or mesh). This stub sets no mesh, uses a material with no shader
        /// and adds a BoxCollider for every type.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>().material = new Material((Shader)null);
            go.AddComponent<BoxCollider>();
            return go;
        }
    }
}
