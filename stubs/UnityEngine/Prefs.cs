// Stand-in for Unity's UnityEngine.PlayerPrefs (see README): one JSON file under $UNITY_PLAYERPREFS_DIR (default a temp folder).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, JToken> values;

        /// <summary>$UNITY_PLAYERPREFS_DIR, or a temp folder; the cloud key/value store stand-in keeps its file here too.</summary>
        internal static string Folder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), "unity-playerprefs") : dir;
            }
        }

        static string FilePath => Path.Combine(Folder, "playerprefs.json");

        static Dictionary<string, JToken> Values
        {
            get
            {
                if (values == null)
                {
                    string path = FilePath;
                    values = File.Exists(path)
                        ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(path)) ?? new Dictionary<string, JToken>()
                        : new Dictionary<string, JToken>();
                }
                return values;
            }
        }

        public static void Save()
        {
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }

        static void Set(string key, JToken value)
        {
            Values[key] = value;
            // Each set writes the whole file to disk at once. Unity's PlayerPrefs keeps changes in
            // memory until Save is called or the application quits.
            Save();
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Save();
            }
        }

        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) =>
            Values.TryGetValue(key, out JToken v) && v.Type == JTokenType.String ? (string)v : defaultValue;
        public static int GetInt(string key, int defaultValue) =>
            Values.TryGetValue(key, out JToken v) && v.Type == JTokenType.Integer ? (int)v : defaultValue;

        public static void SetString(string key, string value) => Set(key, new JValue(value ?? ""));
        public static void SetInt(string key, int value) => Set(key, new JValue(value));
        public static void SetFloat(string key, float value) => Set(key, new JValue((double)value));
    }
}
