// Stand-in for UnityEngine.PlayerPrefs: typed int, float and string preferences kept in
// <Application.persistentDataPath>/PlayerPrefs.json, read again when that path (or the file) changes
// and written on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        [Serializable]
        class Entry
        {
            public string key;
            public string type;
            public string value;
        }

        [Serializable]
        class Store
        {
            public List<Entry> entries = new List<Entry>();
        }

        static readonly object gate = new object();
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();   // int, float or string
        static string loadedPath;
        static DateTime loadedStamp;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key) is int value ? value : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key) is float value ? value : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key) is string value ? value : defaultValue;

        public static bool HasKey(string key) => Get(key) != null;

        public static void DeleteAll()
        {
            lock (gate)
            {
                Load();
                prefs.Clear();
                Write();
            }
        }

        public static void Save()
        {
            lock (gate)
            {
                Load();
                Write();
            }
        }

        static object Get(string key)
        {
            lock (gate)
            {
                Load();
                return prefs.TryGetValue(key, out object value) ? value : null;
            }
        }

        /// <summary>
        /// Each Set writes the file at once, unlike Unity, which keeps changes in memory and writes
        /// them to disk only on Save or when the application quits.
        /// </summary>
        static void Set(string key, object value)
        {
            lock (gate)
            {
                Load();
                prefs[key] = value;
                Write();
            }
        }

        /// <summary>Reads the file when the data path has changed or the file was changed by someone else.</summary>
        static void Load()
        {
            string path = FilePath;
            DateTime stamp = File.GetLastWriteTimeUtc(path);
            if (path == loadedPath && stamp == loadedStamp) return;
            loadedPath = path;
            loadedStamp = stamp;
            prefs.Clear();
            if (!File.Exists(path)) return;
            try
            {
                foreach (var entry in JsonUtility.FromJson<Store>(File.ReadAllText(path))?.entries ?? new List<Entry>())
                {
                    if (entry.key == null) continue;
                    switch (entry.type)
                    {
                        case "int" when int.TryParse(entry.value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i): prefs[entry.key] = i; break;
                        case "float" when float.TryParse(entry.value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f): prefs[entry.key] = f; break;
                        case "string": prefs[entry.key] = entry.value ?? ""; break;
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ArgumentException || e is UnauthorizedAccessException)
            {
                Debug.LogWarning($"PlayerPrefs: could not read {path}: {e.Message}");
            }
        }

        static void Write()
        {
            var store = new Store();
            foreach (var pair in prefs)
            {
                var entry = new Entry { key = pair.Key };
                switch (pair.Value)
                {
                    case int i: entry.type = "int"; entry.value = i.ToString(CultureInfo.InvariantCulture); break;
                    case float f: entry.type = "float"; entry.value = f.ToString("R", CultureInfo.InvariantCulture); break;
                    default: entry.type = "string"; entry.value = (string)pair.Value; break;
                }
                store.entries.Add(entry);
            }
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonUtility.ToJson(store, true));
            loadedPath = path;
            loadedStamp = File.GetLastWriteTimeUtc(path);
        }
    }
}
