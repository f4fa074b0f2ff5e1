/*
 * Declares a cloud key/value store that reports when it has initialised and when keys change from
 * elsewhere, and offers list reads and writes and string reads.
 */
using System;
using System.Collections;
using VoxelBusters.NativePlugins;

namespace SdkIntegration.CloudSave
{
    /// <summary>
    /// Key/value storage shared by the player's devices.
    /// </summary>
    public interface ICloudSave
    {
        event Action<bool> KeyValueStoreDidInitialiseEvent;
        event Action<eCloudDataStoreValueChangeReason, string[]> KeyValueStoreDidChangeExternallyEvent;

        bool IsInitialised();

        IList GetList(string key);
        void SetList(string key, IList value);
        string GetString(string key);
    }
}
