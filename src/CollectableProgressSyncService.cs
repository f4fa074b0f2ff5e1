/*
 * Keeps CollectableProgress in step with the cloud key-value store. Each newly stored key pushes
 * the whole local list to the cloud and records the UTC time locally under LAST_SAVE_TIME. When
 * the store initialises, or when the collectable key changes externally, the cloud list is merged
 * into the local one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SdkIntegration.CloudSave;
using UnityEngine;
using VoxelBusters.NativePlugins;

public class CollectableProgressSyncService
{
    ICloudSave cloudSave;
    CollectableProgress collectableProgress;

    public DateTime localLastSaveTime { get; private set; }
    public const string LAST_SAVE_TIME = "collectableProgress.lastSaveTime";

    public CollectableProgressSyncService(ICloudSave cloudSave, CollectableProgress collectableProgress)
    {
        this.cloudSave = cloudSave;
        this.collectableProgress = collectableProgress;

        // If the store is not ready yet, the first load waits for its initialisation event.
        if (cloudSave.IsInitialised() == true)
        {
            TryLoadFromServer();
        }
        else
        {
            cloudSave.KeyValueStoreDidInitialiseEvent += _ => TryLoadFromServer();
        }

        collectableProgress.OnProgressReported += CollectableProgress_OnProgressReported;
        cloudSave.KeyValueStoreDidChangeExternallyEvent += CloudSave_KeyValueStoreDidChangeExternallyEvent;

        // When nothing is stored, the default string parses back to DateTime.MinValue.
        localLastSaveTime = DateTime.Parse(PlayerPrefs.GetString(LAST_SAVE_TIME, DateTime.MinValue.ToString()));
    }

    void CollectableProgress_OnProgressReported(string key)
    {
        // Sends the full list rather than only the new key, so the cloud copy carries all local
        // progress.
        cloudSave.SetList(CollectableProgress.SAVE_KEY, collectableProgress.keyList);
        localLastSaveTime = DateTime.UtcNow;
        PlayerPrefs.SetString(LAST_SAVE_TIME, localLastSaveTime.ToString());
    }

    void CloudSave_KeyValueStoreDidChangeExternallyEvent(eCloudDataStoreValueChangeReason _reason, string[] _changedKeys)
    {
        // Changes that touch only other keys are ignored.
        var containsCollectableProgress = _changedKeys.Contains(CollectableProgress.SAVE_KEY);

        if (containsCollectableProgress == false)
        {
            return;
        }

        TryLoadFromServer();
    }

    void TryLoadFromServer()
    {
        // The server time is read only for the log message below and does not decide whether the
        // merge happens.
        var serverTime = DateTime.MinValue;

        if (string.IsNullOrEmpty(cloudSave.GetString(LAST_SAVE_TIME)) == false)
        {
            serverTime = DateTime.Parse(cloudSave.GetString(LAST_SAVE_TIME));
        }

        try
        {
            var list = cloudSave.GetList(CollectableProgress.SAVE_KEY);

            if (list != null)
            {
                // Only a List<string> is merged into the local list, so keys found on this device
                // and not yet in the cloud are kept; any other list type leaves local progress
                // unchanged.
                if (list as List<string> != null)
                {
                    // Union keeps local keys first and then appends cloud keys not yet present,
                    // with no duplicates: local ["a","b"] and cloud ["b","c"] give ["a","b","c"].
                    collectableProgress.keyList = collectableProgress.keyList.Union(list as List<string>).ToList();
                }
            }
        }
        catch (Exception e)
        {
            // A failing cloud read is logged and local progress stays as it was.
            Debug.LogException(e);
        }

        Debug.LogFormat("CollectableProgress changed on server.\nServer save time: {0}\nLocal save time: {1}", serverTime, localLastSaveTime);
    }
}
