// Stand-in for UnityEngine.SceneManagement: the build's scene list, loading (single and additive,
// sync and async, done at the start of the next frame), the active scene and sceneLoaded.
// Engine scenes are not written: a scene's content is a plain text list kept with the player
// (see LoadBuildList), and its components are built from it as Unity would deserialize them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;

        public string name => SceneManager.Loaded(handle)?.name ?? "";
        public int buildIndex => SceneManager.Loaded(handle)?.buildIndex ?? -1;
        /// <summary>
        /// The path is always built as Assets/Scenes/NAME.unity, whereas Unity returns the scene
        /// asset's real path, wherever it sits in the project.
        /// </summary>
        public string path => name.Length == 0 ? "" : "Assets/Scenes/" + name + ".unity";
        public bool isLoaded => SceneManager.Loaded(handle) != null;
        public bool IsValid() => handle != 0;
        public int rootCount => GetRootGameObjects().Length;

        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return EngineLoop.AllGameObjects().Where(g => g.transform.parent == null && !g.keptOnLoad && g.sceneHandle == h).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object obj) => obj is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex) =>
            buildIndex >= 0 && buildIndex < SceneManager.build.Count ? "Assets/Scenes/" + SceneManager.build[buildIndex].name + ".unity" : "";
    }

    public static class SceneManager
    {
        /// <summary>One object of a scene or prefab: its name, its component types and its children.</summary>
        public sealed class ObjectSpec
        {
            public string name;
            public List<string> types = new List<string>();
            public List<ObjectSpec> children = new List<ObjectSpec>();
            public List<(string member, string value)> settings = new List<(string, string)>();
            public List<(string source, string target)> listeners = new List<(string, string)>();   // its own, or a prefab's
        }

        public sealed class SceneSpec
        {
            public string name;
            public List<ObjectSpec> roots = new List<ObjectSpec>();
            public List<(string source, string target)> listeners = new List<(string, string)>();
        }

        internal sealed class LoadedScene
        {
            internal int handle, buildIndex;
            internal string name;
        }

        internal static readonly List<SceneSpec> build = new List<SceneSpec>();
        static readonly Dictionary<string, ObjectSpec> prefabs = new Dictionary<string, ObjectSpec>();
        static readonly List<LoadedScene> loaded = new List<LoadedScene>();
        static readonly List<(int index, LoadSceneMode mode, AsyncOperation op)> pending = new List<(int, LoadSceneMode, AsyncOperation)>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly List<(GameObject scope, string source, string target)> scopedListeners = new List<(GameObject, string, string)>();
        static int nextHandle = 1;
        static LoadedScene active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCountInBuildSettings => build.Count;
        public static int sceneCount => loaded.Count;

        internal static int ActiveHandle => active?.handle ?? 0;
        internal static LoadedScene Loaded(int handle) => loaded.Find(s => s.handle == handle);
        internal static Scene SceneByHandle(int handle) => new Scene { handle = Loaded(handle) != null ? handle : 0 };

        /// <summary>
        /// Reads the build's scene list. A line "scene NAME" starts a scene, "prefab TYPE.FIELD" the
        /// prefab that a script's field refers to ("prefab A.f, B.g": one prefab for several fields);
        /// the lines below it are objects, two spaces deeper
        /// for each level of children: "[Name:] Type1, Type2". Under an object, ".member = value" sets a
        /// serialized field or property of its first component that has it (or the object's tag, layer
        /// or active flag; "@Name" is the listed object of that name (arrays and lists: "@A|@B"), "res:PATH" an asset that
        /// Resources.Load finds, lists are "a|b|c" ("a*3" repeats an entry; an asset entry such as a sprite
        /// is a blank asset); ".a.b = v" sets a field of a serialized data class that the component holds);
        /// in a scene or prefab, "on Type.event: Type.method" is a listener set in the editor
        /// ("Type.method(value)": with an argument set in the editor; "Object/Type" picks the object). An
        /// "on" line indented under an object looks first in that object's hierarchy, where a name may also
        /// be an object's name (for example a child made for a script's field).
        /// A line starting with # is a comment.
        /// </summary>
        public static void LoadBuildList(string text)
        {
            build.Clear();
            prefabs.Clear();
            var stack = new List<ObjectSpec>();
            List<ObjectSpec> roots = null;
            SceneSpec current = null;
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                string trimmed = line.Trim();
                if (trimmed.Length == 0 || trimmed.StartsWith("#")) continue;
                if (line.StartsWith("scene "))
                {
                    var scene = new SceneSpec { name = line.Substring(6).Trim() };
                    build.Add(scene);
                    current = scene;
                    roots = scene.roots;
                    stack.Clear();
                    continue;
                }
                if (line.StartsWith("prefab "))
                {
                    var holder = new ObjectSpec();
                    foreach (string key in line.Substring(7).Split(',')) prefabs[key.Trim()] = holder;
                    roots = holder.children;
                    stack.Clear();
                    current = new SceneSpec { listeners = holder.listeners };
                    continue;
                }
                if (trimmed.StartsWith("."))
                {
                    int eq = trimmed.IndexOf('=');
                    stack[stack.Count - 1].settings.Add((trimmed.Substring(1, eq - 1).Trim(), trimmed.Substring(eq + 1).Trim()));
                    continue;
                }
                if (trimmed.StartsWith("on "))
                {
                    string[] parts = trimmed.Substring(3).Split(':');
                    int onLevel = (line.Length - line.TrimStart(' ').Length) / 2 - 1;
                    (onLevel > 0 && onLevel <= stack.Count ? stack[onLevel - 1].listeners : current.listeners).Add((parts[0].Trim(), parts[1].Trim()));
                    continue;
                }
                int level = (line.Length - line.TrimStart(' ').Length) / 2 - 1;
                var spec = new ObjectSpec();
                int colon = trimmed.IndexOf(':');
                string list = trimmed;
                if (colon >= 0)
                {
                    spec.name = trimmed.Substring(0, colon).Trim();
                    list = trimmed.Substring(colon + 1);
                }
                spec.types.AddRange(list.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0));
                spec.name = spec.name ?? (spec.types.Count > 0 ? spec.types[0] : "GameObject");
                while (stack.Count > level) stack.RemoveAt(stack.Count - 1);
                (stack.Count == 0 ? roots : stack[stack.Count - 1].children).Add(spec);
                stack.Add(spec);
            }
        }

        public static Scene GetActiveScene() => new Scene { handle = ActiveHandle };
        public static Scene GetSceneAt(int index) => new Scene { handle = loaded[index].handle };

        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
        public static void LoadScene(int index) => LoadScene(index, LoadSceneMode.Single);
        public static void LoadScene(string name, LoadSceneMode mode) => Queue(IndexOf(name), mode);
        public static void LoadScene(int index, LoadSceneMode mode) => Queue(index, mode);
        public static AsyncOperation LoadSceneAsync(string name) => Queue(IndexOf(name), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int index) => Queue(index, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode) => Queue(IndexOf(name), mode);
        public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode) => Queue(index, mode);

        /// <summary>
        /// Only the bare name or the full Assets/Scenes path with its extension is matched, so a
        /// path without the .unity extension, which Unity accepts, finds no scene here and is
        /// logged as build index -1.
        /// </summary>
        static int IndexOf(string name) => build.FindIndex(s => s.name == name || "Assets/Scenes/" + s.name + ".unity" == name);

        static AsyncOperation Queue(int index, LoadSceneMode mode)
        {
            if (index < 0 || index >= build.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            pending.Add((index, mode, op));
            return op;
        }

        internal static void ProcessPendingLoads()
        {
            while (pending.Count > 0)
            {
                var p = pending[0];
                if (!p.op.allowSceneActivation) return;
                pending.RemoveAt(0);
                Load(p.index, p.mode);
                p.op.Complete();
            }
        }

        /// <summary>Loads a scene of the build list at once (the player's first scene, the tests).</summary>
        public static Scene LoadNow(string name)
        {
            int index = IndexOf(name);
            if (index < 0) throw new ArgumentException("No scene named " + name + " in the build list");
            return Load(index, LoadSceneMode.Single);
        }

        static void Unload(LoadedScene s)
        {
            foreach (GameObject go in new Scene { handle = s.handle }.GetRootGameObjects()) EngineLoop.DestroyObject(go, true);
            loaded.Remove(s);
        }

        static Scene Load(int index, LoadSceneMode mode)
        {
            MainThreadContext.Install();
            if (mode == LoadSceneMode.Single)
                foreach (LoadedScene s in loaded.ToList()) Unload(s);
            var scene = new LoadedScene { handle = nextHandle++, buildIndex = index, name = build[index].name };
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single || active == null) active = scene;
            Time.levelLoadTime = Time.time;
            LoadedScene previous = active;
            active = scene;
            var made = new List<GameObject>();
            var listed = new List<Component>();
            scopedListeners.Clear();
            foreach (ObjectSpec spec in build[index].roots) made.Add(Build(spec, null, listed, false));
            ApplyDeferred(listed);
            listed.AddRange(EngineLoop.AllGameObjects().Where(g => g.transform.root.gameObject.keptOnLoad).SelectMany(g => g.components));
            foreach (Component c in listed.ToList())
                if (c.gameObject.sceneHandle == scene.handle && !(c is Transform)) SerializedFields.FillReferences(c, listed, 0);
            foreach (var (source, target) in build[index].listeners) AddListener(source, target, listed, null);
            foreach (var (scope, source, target) in scopedListeners) AddListener(source, target, listed, scope);
            foreach (GameObject go in made) EngineLoop.Awaken(go);
            if (mode == LoadSceneMode.Additive) active = previous;
            var result = new Scene { handle = scene.handle };
            sceneLoaded?.Invoke(result, mode);
            return result;
        }

        static GameObject Build(ObjectSpec spec, Transform parent, List<Component> listed, bool asset)
        {
            var go = new GameObject(spec.name, parent is RectTransform || spec.types.Contains("RectTransform"));
            if (asset) go.isAsset = true;
            else EngineLoop.Register(go);
            if (parent != null) go.transform.SetParentLocal(parent);
            foreach (string typeName in spec.types)
            {
                Component c = go.AddComponentDeferred(Resolve(typeName));
                if (!(c is Transform)) SerializedFields.InitializeFields(c, false);
                listed.Add(c);
            }
            if (!listed.Contains(go.transform)) listed.Add(go.transform);
            foreach (var (member, value) in spec.settings)
            {
                if (value.StartsWith("@")) deferred.Add((go, member, value.Substring(1)));
                else Set(go, member, value, null);
            }
            if (!asset) foreach (var (source, target) in spec.listeners) scopedListeners.Add((go, source, target));
            foreach (ObjectSpec child in spec.children) Build(child, go.transform, listed, asset);
            return go;
        }

        static readonly List<(GameObject go, string member, string target)> deferred = new List<(GameObject, string, string)>();

        // ".member = @Name" refers to the listed object of that name, set once every object is built.
        static void ApplyDeferred(List<Component> listed)
        {
            foreach (var (go, member, target) in deferred)
                Set(go, member, null, target.Split('|').Select(n => listed.Select(c => c.gameObject).First(g => g.name == n.Trim().TrimStart('@'))).ToArray());
            deferred.Clear();
        }

        static void Set(GameObject go, string member, string value, GameObject[] reference)
        {
            switch (member)
            {
                case "active": go.selfActive = bool.Parse(value); return;
                case "tag": go.tag = value; return;
                case "layer": go.layer = int.Parse(value); return;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (Component c in go.components)
            {
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                {
                    string[] path = member.Split('.');
                    FieldInfo f = t.GetField(path[0], flags | BindingFlags.DeclaredOnly);
                    if (f != null && path.Length == 2)
                    {
                        // A field of a serialized data class held by the component, as the inspector shows it.
                        object holder = f.GetValue(c);
                        FieldInfo inner = holder.GetType().GetField(path[1], flags);
                        inner.SetValue(holder, Parse(value, inner.FieldType));
                        return;
                    }
                    if (f != null) { f.SetValue(c, reference != null ? Refer(reference, f.FieldType) : Parse(value, f.FieldType)); return; }
                    PropertyInfo p = t.GetProperty(member, flags | BindingFlags.DeclaredOnly);
                    if (p != null && p.CanWrite) { p.SetValue(c, reference != null ? Refer(reference, p.PropertyType) : Parse(value, p.PropertyType)); return; }
                }
            }
            throw new ArgumentException("No member " + member + " on " + go.name + " in the scene list");
        }

        static object Refer(GameObject[] targets, Type type)
        {
            object One(GameObject target, Type t) => t == typeof(GameObject) ? target : (object)target.GetComponent(t);
            bool isList = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
            if (!type.IsArray && !isList) return One(targets[0], type);
            Type item = isList ? type.GetGenericArguments()[0] : type.GetElementType();
            var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
            foreach (GameObject target in targets) list.Add(One(target, item));
            if (isList) return list;
            Array array = Array.CreateInstance(item, list.Count);
            list.CopyTo(array, 0);
            return array;
        }

        static object Parse(string value, Type type)
        {
            var invariant = System.Globalization.CultureInfo.InvariantCulture;
            if (type == typeof(string)) return value;
            if (value.StartsWith("res:") && typeof(Object).IsAssignableFrom(type)) return Resources.Load(value.Substring(4), type);
            if (type.IsEnum) return Enum.Parse(type, value);
            if (type.IsPrimitive) return Convert.ChangeType(value, type, invariant);
            float[] n() => value.Trim('(', ')').Split(',').Select(x => float.Parse(x, invariant)).ToArray();
            if (type == typeof(Vector2)) { float[] v = n(); return new Vector2(v[0], v[1]); }
            if (type == typeof(Vector3)) { float[] v = n(); return new Vector3(v[0], v[1], v[2]); }
            if (type == typeof(Color)) { float[] v = n(); return new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1f); }
            Type item = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (item != null)
            {
                var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
                foreach (string part in value.Split('|'))
                {
                    // "NAME*COUNT" repeats an entry.
                    string[] repeat = part.Trim().Split('*');
                    for (int i = repeat.Length > 1 ? int.Parse(repeat[1]) : 1; i > 0; i--) list.Add(Parse(repeat[0], item));
                }
                if (!type.IsArray) return list;
                Array array = Array.CreateInstance(item, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            // An asset that the scene refers to (sprite, texture, clip...): a blank one of that name.
            if (typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
            {
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = value;
                return asset;
            }
            return Activator.CreateInstance(type, value);
        }

        // Adds a listener that the editor would have set: "Type.event" calls "Type.method", or
        // "Type.method(value)" with a value set in the editor (an event without parameters).
        static void AddListener(string source, string target, List<Component> listed, GameObject scope)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            // "Object/Type" when several listed objects have a component of the type.
            Component Find(string name, string member) =>
                scope?.GetComponentsInChildren<Component>(true).FirstOrDefault(c => (c.GetType().Name == name || c.gameObject.name == name)
                    && (c.GetType().GetField(member, flags) != null || c.GetType().GetProperty(member, flags) != null || c.GetType().GetMethods(flags).Any(m => m.Name == member)))
                ?? listed.First(c => c.GetType().Name == name.Split('/').Last() && (!name.Contains('/') || c.gameObject.name == name.Split('/')[0]));
            string[] s = source.Split('.'), t = target.TrimEnd(')').Split('.', '(');
            Component from = Find(s[0], s[1]), to = Find(t[0], t[1]);
            object evt = from.GetType().GetField(s[1], flags)?.GetValue(from) ?? from.GetType().GetProperty(s[1], flags).GetValue(from);
            MethodInfo add = evt.GetType().GetMethod("AddListener");
            Type action = add.GetParameters()[0].ParameterType;
            if (t.Length > 2)
            {
                MethodInfo call = to.GetType().GetMethods(flags).First(m => m.Name == t[1] && m.GetParameters().Length == 1);
                object value = Parse(t[2], call.GetParameters()[0].ParameterType);
                add.Invoke(evt, new object[] { (UnityAction)(() => call.Invoke(to, new[] { value })) });
                return;
            }
            MethodInfo method = to.GetType().GetMethod(t[1], flags, null, action.GetMethod("Invoke").GetParameters().Select(p => p.ParameterType).ToArray(), null);
            add.Invoke(evt, new object[] { Delegate.CreateDelegate(action, to, method) });
        }

        internal static ObjectSpec PrefabSpec(FieldInfo f) =>
            prefabs.TryGetValue(f.DeclaringType.Name + "." + f.Name, out ObjectSpec spec) ? spec : null;

        /// <summary>Builds the prefab asset for a script's field: not in any scene, only Instantiate brings it in.</summary>
        internal static GameObject BuildPrefab(FieldInfo f, bool rect)
        {
            ObjectSpec holder = PrefabSpec(f);
            if (holder == null || holder.children.Count == 0)
                return new GameObject(f.Name, rect) { isAsset = true };
            var listed = new List<Component>();
            GameObject root = Build(holder.children[0], null, listed, true);
            ApplyDeferred(listed);
            if (rect && !(root.transform is RectTransform)) root.ReplaceTransform(new RectTransform());
            foreach (Component c in listed.ToList())
                if (!(c is Transform)) SerializedFields.FillReferences(c, listed, 1);
            foreach (var (source, target) in holder.listeners) AddListener(source, target, listed, null);
            return root;
        }

        /// <summary>Builds the prefab asset listed as "prefab Resources/NAME" for Resources.Load; null when none is listed.</summary>
        internal static GameObject BuildResourcePrefab(string key)
        {
            if (!prefabs.TryGetValue(key, out ObjectSpec holder) || holder.children.Count == 0) return null;
            var listed = new List<Component>();
            GameObject root = Build(holder.children[0], null, listed, true);
            ApplyDeferred(listed);
            foreach (Component c in listed.ToList())
                if (!(c is Transform)) SerializedFields.FillReferences(c, listed, 1);
            foreach (var (source, target) in holder.listeners) AddListener(source, target, listed, null);
            return root;
        }

        /// <summary>Finds a component type by its name in the loaded assemblies.</summary>
        public static Type Resolve(string name)
        {
            if (types.TryGetValue(name, out Type found)) return found;
            found = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .FirstOrDefault(t => (t.FullName == name || t.Name == name) && typeof(Component).IsAssignableFrom(t));
            if (found == null) throw new ArgumentException("Unknown component type in the scene list: " + name);
            return types[name] = found;
        }

        internal static void Reset()
        {
            loaded.Clear();
            pending.Clear();
            active = null;
        }
    }
}
