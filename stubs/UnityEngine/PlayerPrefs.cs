// Stand-in for the Unity engine: PlayerPrefs, kept in PlayerPrefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> _values;
        static bool _dirty;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
                }
                return _values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            _dirty = true;
        }

        static JsonElement? Get(string key)
        {
            JsonElement e;
            return Values.TryGetValue(key, out e) ? e : (JsonElement?)null;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { JsonElement? e = Get(key); return e?.ValueKind == JsonValueKind.Number && e.Value.TryGetInt32(out int v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { JsonElement? e = Get(key); return e?.ValueKind == JsonValueKind.Number ? e.Value.GetSingle() : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { JsonElement? e = Get(key); return e?.ValueKind == JsonValueKind.String ? e.Value.GetString() : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { _dirty |= Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); _dirty = true; }

        public static void Save()
        {
            if (_dirty && _values != null)
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(_values));
                _dirty = false;
            }
        }

        internal static void Reset()
        {
            _values = null;
            _dirty = false;
        }
    }
}
