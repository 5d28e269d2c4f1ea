// Stand-in for UnityEngine.PlayerPrefs (Unity engine): key-value settings kept in a JSON file in the data folder.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly object Gate = new();
        private static Dictionary<string, object> _values;
        private static string _loadedFrom;

        /// <summary>
        /// The file sits under persistentDataPath, and Values reloads from it whenever that path
        /// changes, dropping any unsaved values. Unity keeps its prefs elsewhere, such as the
        /// registry on Windows.
        /// </summary>
        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                var path = FilePath;
                if (_values == null || _loadedFrom != path)
                {
                    _loadedFrom = path;
                    _values = new Dictionary<string, object>();
                    if (File.Exists(path))
                    {
                        var saved = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path));
                        foreach (var (key, value) in saved)
                        {
                            _values[key] = value.ValueKind == JsonValueKind.String ? value.GetString()
                                : value.TryGetInt32(out var i) ? i : (object)value.GetSingle();
                        }
                    }
                }
                return _values;
            }
        }

        public static void SetString(string key, string value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);

        public static string GetString(string key, string defaultValue = "") => Get(key) as string ?? defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Get(key) is int i ? i : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) =>
            Get(key) switch { float f => f, int i => i, _ => defaultValue };

        public static bool HasKey(string key)
        {
            lock (Gate)
            {
                return Values.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (Gate)
            {
                Values.Remove(key);
            }
        }

        public static void DeleteAll()
        {
            lock (Gate)
            {
                Values.Clear();
            }
        }

        public static void Save()
        {
            lock (Gate)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
            }
        }

        internal static void SaveIfLoaded()
        {
            if (_values != null)
            {
                Save();
            }
        }

        private static void Set(string key, object value)
        {
            lock (Gate)
            {
                Values[key] = value;
            }
        }

        private static object Get(string key)
        {
            lock (Gate)
            {
                return Values.TryGetValue(key, out var value) ? value : null;
            }
        }
    }
}
