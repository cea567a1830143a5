// Stand-in for Unity's UnityEngine.PlayerPrefs: int/float/string values kept in a JSON file in persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Values load from the JSON file on first access, and every SetInt, SetFloat, SetString or
    /// DeleteKey rewrites the whole file at once, whereas Unity writes to disk only on Save or when
    /// the application quits.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        private static Dictionary<string, object> Values => values ??= Load();

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }

        public static void Save()
        {
            var json = new JObject();
            foreach (KeyValuePair<string, object> pair in Values) json[pair.Key] = JToken.FromObject(pair.Value);
            File.WriteAllText(FilePath, json.ToString());
        }

        internal static void Reload() => values = null;

        private static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        private static Dictionary<string, object> Load()
        {
            var loaded = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return loaded;
            foreach (KeyValuePair<string, JToken> pair in JObject.Parse(File.ReadAllText(FilePath)))
            {
                switch (pair.Value.Type)
                {
                    case JTokenType.Integer: loaded[pair.Key] = (int)pair.Value; break;
                    case JTokenType.Float: loaded[pair.Key] = (float)pair.Value; break;
                    default: loaded[pair.Key] = (string)pair.Value; break;
                }
            }
            return loaded;
        }
    }
}
