// Stand-in for VoxelBusters' cloud key/value store (see README): keeps its values in a JSON file under UNITY_PLAYERPREFS_DIR and raises its events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace VoxelBusters.NativePlugins
{
    public enum eCloudDataStoreValueChangeReason { SERVER, INITIAL_SYNC, QUOTA_VIOLATION, STORE_ACCOUNT }

    public static class CloudKeyValueStore
    {
        static JObject values = new JObject();

        public static event Action<bool> KeyValueStoreDidInitialiseEvent;
        public static event Action<eCloudDataStoreValueChangeReason, string[]> KeyValueStoreDidChangeExternallyEvent;

        public static bool IsInitialised { get; private set; }

        static string FilePath => Path.Combine(UnityEngine.PlayerPrefs.Folder, "cloud-key-value-store.json");

        /// <summary>Loads the file (none yet is an empty store) and raises KeyValueStoreDidInitialiseEvent.</summary>
        public static void Initialise()
        {
            var path = FilePath;
            try
            {
                values = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
                IsInitialised = true;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                IsInitialised = false;
            }
            KeyValueStoreDidInitialiseEvent?.Invoke(IsInitialised);
        }

        public static string GetString(string key) =>
            values[key] is JValue v && v.Type == JTokenType.String ? (string)v : null;

        /// <summary>A List&lt;object&gt; of strings, as the plugin hands back; null when the key is absent.</summary>
        public static IList GetList(string key) =>
            values[key] is JArray a ? a.Select(t => (object)(string)t).ToList() : null;

        public static void SetList(string key, IList value) => values[key] = value == null ? null : JArray.FromObject(value);

        public static void Synchronise()
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, values.ToString());
        }

        /// <summary>Stand-in only: another device writes the value; the store saves it and raises the change with SERVER.</summary>
        public static void SimulateExternalChange(string key, IList value)
        {
            SetList(key, value);
            Synchronise();
            KeyValueStoreDidChangeExternallyEvent?.Invoke(eCloudDataStoreValueChangeReason.SERVER, new[] { key });
        }
    }
}
