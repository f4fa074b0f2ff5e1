/*
 * Tracks, per chapter, how many clues the player had found when its notification was last
 * dismissed, and compares that with the live count to decide whether a new-clue notification is
 * due. The live count is rebuilt from stage score data on every call. The dismissed counts sit in
 * a list that is saved as JSON in PlayerPrefs. The constructor loads that list, HasNotificationFor
 * compares the two counts, and DismissNotificationFor brings the stored count up to date, saves it
 * and then raises the dismiss event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Hold the track of the number of clues found in chapters so far.
/// </summary>
[System.Serializable]
public class ClueNotification
{
    /// <summary>
    /// One record per chapter: DismissNotificationFor updates an existing record rather than adding
    /// a second one for the same chapterIndex.
    /// </summary>
    [System.Serializable]
    class NotificationData
    {
        public int chapterIndex;
        public int previousClueCount;

        public NotificationData(int chapterIndex, int previousClueCount)
        {
            this.chapterIndex = chapterIndex;
            this.previousClueCount = previousClueCount;
        }
    }

    [SerializeField] List<NotificationData> notificationData;

    readonly Inventory inventory;
    readonly Setups.Stages.AllStages stages;
    readonly string playerPrefsKey;

    [Inject]
    public ClueNotification(Inventory inventory, Setups.Stages.AllStages stages)
        : this(inventory, stages, "clueNotification") { }

    public ClueNotification(Inventory inventory, Setups.Stages.AllStages stages, string playerPrefsKey)
    {
        this.stages = stages;
        this.inventory = inventory;
        this.playerPrefsKey = playerPrefsKey;

        // Load reads playerPrefsKey, so it must run after the fields above are assigned.
        Load();
    }

    public event Action<int> OnNotificationDismiss;

    public IObservable<int> OnNotificationDismissObservable
    {
        // Each subscription attaches its own handler to OnNotificationDismiss, and disposing the
        // subscription detaches it.
        get { return Observable.FromEvent<int>(e => OnNotificationDismiss += e, e => OnNotificationDismiss -= e); }
    }

    /// <summary>
    /// If the player has found a new clue in the chosen chapter
    /// </summary>
    public bool HasNotificationFor(int chapterIndex)
    {
        var currentClueCount = GetCurrentClueCountFor(chapterIndex);
        var previousClueCount = GetPreviousClueCountFor(chapterIndex);

        // With 3 clues found and 1 recorded this returns true; after a dismiss records 3, it stays
        // false until a fourth clue is found.
        return currentClueCount > previousClueCount;
    }

    /// <summary>
    /// Dismiss a notification and save it.
    /// </summary>
    public void DismissNotificationFor(int chapterIndex)
    {
        var currentClueCount = GetCurrentClueCountFor(chapterIndex);
        var data = notificationData.FirstOrDefault(s => s.chapterIndex == chapterIndex);

        if (data != null)
        {
            data.previousClueCount = currentClueCount;
        }
        else
        {
            notificationData.Add(new NotificationData(chapterIndex, currentClueCount));
        }

        // Saving comes before the event, so listeners already see the new count persisted.
        Save();

        if (OnNotificationDismiss != null)
        {
            OnNotificationDismiss(chapterIndex);
        }
    }

    public int GetPreviousClueCountFor(int chapterIndex)
    {
        var data = notificationData.FirstOrDefault(s => s.chapterIndex == chapterIndex);

        if (data == null)
        {
            // A chapter that was never dismissed counts as 0, so its first found clue raises a
            // notification.
            return 0;
        }

        return data.previousClueCount;
    }

    public int GetCurrentClueCountFor(int chapterIndex)
    {
        // First throws when no chapter has this index, so callers must pass an index present in
        // stages.chapters.
        var chapter = stages.chapters.First(x => x.index == chapterIndex);

        return chapter.stages.Count(stage => stage.GetScoreData(inventory).clueFound);
    }

    void Save()
    {
        var json = JsonUtility.ToJson(this);
        PlayerPrefs.SetString(playerPrefsKey, json);
    }

    void Load()
    {
        if (PlayerPrefs.HasKey(playerPrefsKey))
        {
            var json = PlayerPrefs.GetString(playerPrefsKey);
            JsonUtility.FromJsonOverwrite(json, this);
        }
        else
        {
            notificationData = new List<NotificationData>();
        }
    }
}
