// The engine stand-in's view of a script's serialized fields (public, or private with
// [SerializeField]): Unity gives them empty lists, arrays and strings instead of null, copies them on
// Instantiate, and a scene sets its object references. Scenes are not written here, so a reference
// that a scene would have set gets an object of the declared type: the listed object of the field's
// name, else a component of that type on the script's own object, else for the scene's own scripts and
// its camera a listed one (its own children first), else a fresh child object (or a prefab asset for
// prefab fields).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Of(Type type)
        {
            if (cache.TryGetValue(type, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsLiteral) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            return cache[type] = list.ToArray();
        }

        static bool IsSerializableData(Type t) =>
            t.IsDefined(typeof(SerializableAttribute), false) && !t.IsPrimitive && !t.IsEnum && t != typeof(string)
            && !typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface;

        /// <summary>Gives null strings, lists, arrays and serializable classes their empty value.</summary>
        internal static void InitializeFields(object target, bool _) => Initialize(target, 0);

        static void Initialize(object target, int depth)
        {
            // Nesting stops past depth 7 here, while Unity's limit for nested serialized classes
            // is 10.
            if (depth > 7) return;
            foreach (FieldInfo f in Of(target.GetType()))
            {
                Type t = f.FieldType;
                object value = f.GetValue(target);
                if (value != null)
                {
                    if (t.IsClass && IsSerializableData(t)) Initialize(value, depth + 1);
                    continue;
                }
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (t.IsClass && IsSerializableData(t) && (!t.IsGenericType || t.Namespace?.StartsWith("System") != true) && depth < 7)   // Unity serializes generic classes (UnityEvent<T>), not .NET collections
                {
                    object created = JsonUtility.CreateInstance(t);
                    f.SetValue(target, created);
                    Initialize(created, depth + 1);
                }
            }
        }

        /// <summary>Copies the serialized fields for Instantiate; references inside the copied hierarchy point at the copies.</summary>
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            FieldInfo[] fields = from is Component || from is ScriptableObject ? Of(from.GetType()) :
                from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (FieldInfo f in fields) f.SetValue(to, Copy(f.GetValue(from), map, 0));
        }

        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map != null && map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Delegate d when map != null && d.Target is Object target && map.TryGetValue(target, out Object mappedTarget):
                    return Delegate.CreateDelegate(d.GetType(), mappedTarget, d.Method);   // a listener inside the copy
                case string _:
                    return value;
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                    return arr;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) copy.Add(Copy(item, map, depth + 1));
                    return copy;
            }
            Type t = value.GetType();
            // A nested class copies every instance field here, private ones without SerializeField
            // included, unlike Unity's Instantiate, which copies only serialized fields. Past
            // depth 7 the copy shares the original instance rather than cloning it.
            if (t.IsClass && IsSerializableData(t) && depth < 7)
            {
                object clone = JsonUtility.CreateInstance(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(clone, Copy(f.GetValue(value), map, depth + 1));
                return clone;
            }
            return value;
        }

        /// <summary>Sets the object references that a scene would have set (see the file's comment).</summary>
        internal static void FillReferences(Component target, IList<Component> listed, int depth)
        {
            foreach (FieldInfo f in Of(target.GetType()))
            {
                Type t = f.FieldType;
                // Only a null or destroyed reference is filled. Unity leaves an unassigned
                // reference null, whereas this stub fills it with an object of the declared type.
                if (!typeof(Object).IsAssignableFrom(t) || (f.GetValue(target) is Object current && current != null)) continue;
                Object made = Make(target, f, listed, depth);
                if (made != null) f.SetValue(target, made);
            }
        }

        static readonly Dictionary<string, string> concreteOf = new Dictionary<string, string>
        {
            ["UnityEngine.Texture"] = "UnityEngine.Texture2D",
            ["UnityEngine.Renderer"] = "UnityEngine.MeshRenderer",
            ["UnityEngine.Collider"] = "UnityEngine.BoxCollider",
            ["UnityEngine.UI.Graphic"] = "UnityEngine.UI.Image",
            ["UnityEngine.UI.MaskableGraphic"] = "UnityEngine.UI.Image",
            ["UnityEngine.UI.Selectable"] = "UnityEngine.UI.Button",
            ["TMPro.TMP_Text"] = "TMPro.TextMeshProUGUI",
        };

        static Type Concrete(Type t)
        {
            if (!t.IsAbstract && !t.IsInterface) return t;
            return concreteOf.TryGetValue(t.FullName, out string name) ? t.Assembly.GetType(name) : null;
        }

        static Object Make(Component owner, FieldInfo f, IList<Component> listed, int depth)
        {
            Type t = Concrete(f.FieldType);
            if (t == null) return null;
            GameObject go = owner.gameObject;
            bool isPrefab = f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0
                            || SceneManagement.SceneManager.PrefabSpec(f) != null;
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                GameObject named = listed.Select(c => c.gameObject).Where(g =>
                    g != go && string.Equals(g.name, f.Name, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(g => g.transform.IsChildOf(go.transform) ? 0 : 1).FirstOrDefault();
                if (named != null && (t == typeof(GameObject) || named.GetComponent(t) != null))
                    return t == typeof(GameObject) ? named : (Object)named.GetComponent(t);
                Component own = t != typeof(Transform) && t != typeof(RectTransform) && typeof(Component).IsAssignableFrom(t)
                    ? go.GetComponents(t).FirstOrDefault(c => c != owner) : null;
                if (own != null && !isPrefab) return own;
                // Another listed object of the type: the scene's own scripts and its camera, not the
                // engine's common parts (a text, an image), which each script has its own of.
                if (typeof(Component).IsAssignableFrom(t) && (t.Assembly != typeof(SerializedFields).Assembly || t == typeof(Camera))
                    && !isPrefab && owner.GetType().Assembly != typeof(SerializedFields).Assembly)
                {
                    Component existing = listed.Where(c => t.IsInstanceOfType(c) && c != owner && !c.destroyed)
                        .OrderBy(c => c.transform.IsChildOf(go.transform) ? 0 : 1).FirstOrDefault();
                    if (existing != null) return existing;
                }
                // Past depth 3 of chained made objects the reference stays null, as an unassigned
                // one would in Unity.
                if (depth > 3) return null;
                GameObject made;
                if (isPrefab)
                {
                    made = SceneManagement.SceneManager.BuildPrefab(f, go.transform is RectTransform);
                }
                else
                {
                    made = new GameObject(f.Name, go.transform is RectTransform);
                    EngineLoop.Register(made);
                    made.sceneHandle = go.sceneHandle;
                    made.transform.SetParentLocal(go.transform);
                }
                if (t == typeof(GameObject)) return made;
                Component c = made.GetComponent(t) ?? made.AddComponentDeferred(t);
                if (!(c is Transform))
                {
                    InitializeFields(c, false);
                    FillReferences(c, listed, depth + 1);
                }
                return c;
            }
            if (t.IsAbstract) return null;
            try
            {
                var obj = (Object)Activator.CreateInstance(t, true);
                obj.name = f.Name;
                return obj;
            }
            catch (MissingMethodException)
            {
                return null;
            }
        }
    }
}
