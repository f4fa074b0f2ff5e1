/*
 * Keeps the collected keys as a list saved in PlayerPrefs under SAVE_KEY as one pipe-separated
 * string. StoreKey adds new keys, saves and raises OnProgressReported, which the sync service uses
 * to push the list to the cloud.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CollectableProgress : ICollectableProgress
{
    public const string SAVE_KEY = "collectableProgress";

    public List<string> keyList = new List<string>();

    public event Action<string> OnProgressReported;

    public CollectableProgress(CollectableMigration collectableMigration)
    {
        Load();

        // Load runs first, so migrated keys join whatever was stored locally.
        if (collectableMigration.RequireMigration())
        {
            collectableMigration.Migrate(this);
            Save();
        }
    }

    private void Load()
    {
        var json = PlayerPrefs.GetString(SAVE_KEY, string.Empty);
        if(string.IsNullOrEmpty(json) == false)
        {
            // "a|b" becomes ["a","b"], so a key must not contain '|'.
            keyList = json.Split('|').ToList();
        }
    }

    public void Save()
    {
        var json = string.Join("|", keyList.ToArray());
        PlayerPrefs.SetString(SAVE_KEY, json);
    }

    public void StoreKey(string key)
    {
        // A duplicate key returns here without saving or raising the event.
        if (HasKey(key) == true)
        {
            return;
        }

        keyList.Add(key);
        Save();

        if (OnProgressReported != null)
        {
            OnProgressReported(key);
        }
    }

    public bool HasKey(string key)
    {
        return keyList.Contains(key);
    }
}
