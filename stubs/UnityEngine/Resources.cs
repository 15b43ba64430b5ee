// Stand-in for UnityEngine.Resources: assets are the files of one Resources folder (Resources.path, set
// by the player and the tests), named by their path without extension: images as Texture2D (or
// Sprite), other files as TextAsset; prefabs come from the scene list ("prefab Resources/NAME").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".tga" };
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static string folder = "";

        public static string path
        {
            get => folder;
            set
            {
                folder = value ?? "";
                loaded.Clear();
            }
        }

        public static Object Load(string name) => Load(name, typeof(Object));

        public static T Load<T>(string name) where T : Object => (T)Load(name, typeof(T));

        public static Object Load(string name, Type type)
        {
            foreach (string file in Files(name))
            {
                Object asset = Asset(file, type);
                if (asset != null) return asset;
            }
            return type.IsAssignableFrom(typeof(GameObject)) ? Cached("Resources/" + name, () => SceneManager.BuildResourcePrefab("Resources/" + name)) : null;
        }

        public static T[] LoadAll<T>(string name) where T : Object => LoadAll(name, typeof(T)).Cast<T>().ToArray();

        // Every asset of the type in the folder and its subfolders (or in the file, when the name is a file).
        public static Object[] LoadAll(string name, Type systemTypeInstance)
        {
            string dir = Path.Combine(folder, name);
            IEnumerable<string> files = Directory.Exists(dir)
                ? Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(IsAsset).OrderBy(f => Path.GetRelativePath(dir, f), StringComparer.OrdinalIgnoreCase)
                : Files(name);
            return files.Select(f => Asset(f, systemTypeInstance)).Where(a => a != null).ToArray();
        }

        static bool IsAsset(string file) => !file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase);

        static IEnumerable<string> Files(string name)
        {
            string dir = Path.Combine(folder, Path.GetDirectoryName(name) ?? "");
            if (!Directory.Exists(dir)) return Enumerable.Empty<string>();
            string stem = Path.GetFileName(name);
            return Directory.GetFiles(dir)
                .Where(f => IsAsset(f) && string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.Ordinal);
        }

        static Object Asset(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            if (!imageExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
                return type.IsAssignableFrom(typeof(TextAsset)) ? Cached(file, () => new TextAsset(File.ReadAllBytes(file)) { name = name }) : null;
            if (type == typeof(Sprite)) return Cached(file + "|Sprite", () => Texture(file, name) is Texture2D t ? MakeSprite(t, name) : null);
            return type.IsAssignableFrom(typeof(Texture2D)) ? Texture(file, name) : null;
        }

        static Texture2D Texture(string file, string name) => (Texture2D)Cached(file, () =>
        {
            var texture = new Texture2D(2, 2) { name = name };
            return texture.LoadImage(File.ReadAllBytes(file)) ? texture : null;
        });

        static Sprite MakeSprite(Texture2D texture, string name)
        {
            // Every sprite takes the whole image, a centred pivot and 100 pixels per unit, which
            // are Unity's import defaults; sprite import settings that differ from these are not
            // read.
            Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
            sprite.name = name;
            return sprite;
        }

        static Object Cached(string key, Func<Object> make)
        {
            if (loaded.TryGetValue(key, out Object o) && o != null) return o;
            o = make();
            if (o != null) loaded[key] = o;
            return o;
        }
    }
}
