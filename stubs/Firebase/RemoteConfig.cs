// Stand-in for Firebase's Firebase.RemoteConfig (see README): replaces the server with a JSON object file named by FIREBASE_REMOTE_CONFIG_FILE;
// with the setting unset it answers as a project with no values set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.RemoteConfig
{
    public struct ConfigValue
    {
        readonly string value;

        internal ConfigValue(string value)
        {
            this.value = value;
        }

        public string StringValue => value ?? "";
    }

    public static class FirebaseRemoteConfig
    {
        const string FileVariable = "FIREBASE_REMOTE_CONFIG_FILE";

        static Dictionary<string, string> fetched;
        static Dictionary<string, string> active = new Dictionary<string, string>();

        /// <summary>Reads the file off the main thread; string values are kept as they are, any other JSON value as its JSON text.
        /// A missing or unreadable file faults the fetch.</summary>
        public static Task FetchAsync(TimeSpan cacheExpiration) => Task.Run(() =>
        {
            var path = Environment.GetEnvironmentVariable(FileVariable);
            if (string.IsNullOrEmpty(path))
            {
                fetched = new Dictionary<string, string>();
                return;
            }
            fetched = JObject.Parse(File.ReadAllText(path)).Properties().ToDictionary(
                p => p.Name,
                p => p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None));
        });

        public static bool ActivateFetched()
        {
            var values = Interlocked.Exchange(ref fetched, null);
            if (values == null)
                return false;
            active = values;
            return true;
        }

        public static ConfigValue GetValue(string key) =>
            new ConfigValue(active.TryGetValue(key, out var value) ? value : null);
    }
}
