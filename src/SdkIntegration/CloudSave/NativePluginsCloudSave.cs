using System;
using System.Collections;
using System.Linq;
using VoxelBusters.NativePlugins;
using Zenject;

namespace SdkIntegration.CloudSave
{
    /// <summary>
    /// ICloudSave over the native plugin's cloud key/value store, which it initialises when the
    /// program starts; lists come back as lists of strings and each write is synchronised at once.
    /// </summary>
    public class NativePluginsCloudSave : ICloudSave, IInitializable
    {
        public event Action<bool> KeyValueStoreDidInitialiseEvent;
        public event Action<eCloudDataStoreValueChangeReason, string[]> KeyValueStoreDidChangeExternallyEvent;

        public NativePluginsCloudSave()
        {
            CloudKeyValueStore.KeyValueStoreDidInitialiseEvent += success => KeyValueStoreDidInitialiseEvent?.Invoke(success);
            CloudKeyValueStore.KeyValueStoreDidChangeExternallyEvent += (reason, keys) => KeyValueStoreDidChangeExternallyEvent?.Invoke(reason, keys);
        }

        public void Initialize()
        {
            CloudKeyValueStore.Initialise();
        }

        public bool IsInitialised() => CloudKeyValueStore.IsInitialised;

        public IList GetList(string key) => CloudKeyValueStore.GetList(key)?.Cast<object>().Select(value => value?.ToString()).ToList();

        public void SetList(string key, IList value)
        {
            CloudKeyValueStore.SetList(key, value);
            CloudKeyValueStore.Synchronise();
        }

        public string GetString(string key) => CloudKeyValueStore.GetString(key);
    }
}
