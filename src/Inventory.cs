/*
 * Holds the player's persistent progress: lives, money, bullets, stage and hardcore scores, daily
 * reward state, pistol, infinite lives and tutorial flags. It is stored as JSON in PlayerPrefs
 * under playerPrefsKey. Setters write their field and call AutoSave, which writes everything when
 * autoSave is on. Life, money, bullets and the pistol flag also publish the new value on a
 * subject, but only when it differs from the old one. The OnValueChanged hooks publish the same
 * subjects when a value is edited in the inspector. Load creates or restores an instance for a
 * key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// Persists the data related to the user's current progress, exchanging it for money, etc.
/// </summary>
[System.Serializable]
public class Inventory : IInventory
{
    /// <summary>
    /// Non-serialized, so it never appears in the saved JSON; Load assigns it again after
    /// deserializing.
    /// </summary>
    [System.NonSerialized] [ShowInInspector] public string playerPrefsKey;

    /// <summary>
    /// Inspector edits call InvokeLifeSubject with the new value, as the money and bullets fields
    /// below do with their own subjects.
    /// </summary>
    [OnValueChanged("InvokeLifeSubject", false)]
    [Delayed]
    public int m_life;
    
    [OnValueChanged("InvokeMoneySubject", false)]
    [Delayed]
    public int m_money;

    [OnValueChanged("InvokeBulletsSubject", false)]
    [Delayed]
    public int m_bullets;

    [ListDrawerSettings(Expanded = false)]
    [SerializeField] List<StageScoreData> m_stageData;

    [ListDrawerSettings(Expanded = false)]
    [SerializeField] List<HardcoreMode.HardcoreScoreData> m_hardcoreStageData;
    
    [SerializeField] string m_lastDailyReward;
    [SerializeField] bool m_gotPistol;
    [SerializeField] int m_dailyRewardCount;

    [SerializeField] bool m_infiniteLives;

    [SerializeField] bool m_tutorial_GameMechanics;
    [SerializeField] bool m_tutorial_MenuNavigation;

    readonly Subject<int> lifeSubject;
    readonly Subject<int> moneySubject;
    readonly Subject<int> newClueSubject;
    readonly Subject<int> bulletsSubject;
    readonly Subject<bool> gotPistolSubject;

    /// <summary>
    /// Set this false to change many values without writing to PlayerPrefs each time; Save must
    /// then be called explicitly.
    /// </summary>
    [System.NonSerialized]
    public bool autoSave = true;

    public event Action OnSave;
    public const string DefaultPlayerPrefsKey = "inventory";

    public Inventory() : this(string.Empty) { }

    public Inventory(string playerPrefsKey, bool autoSave = true)
    {
        this.playerPrefsKey = playerPrefsKey;
        this.autoSave = autoSave;

        m_stageData = new List<StageScoreData>();
        m_hardcoreStageData = new List<HardcoreMode.HardcoreScoreData>();

        lifeSubject = new Subject<int>();
        moneySubject = new Subject<int>();
        newClueSubject = new Subject<int>();
        bulletsSubject = new Subject<int>();
        gotPistolSubject = new Subject<bool>();
    }

    public bool tutorialGameMechanics
    {
        get => m_tutorial_GameMechanics;

        set
        {
            m_tutorial_GameMechanics = value;
            AutoSave();
        }
    }

    public bool tutorialMenuNavigation
    {
        get => m_tutorial_MenuNavigation;

        set
        {
            m_tutorial_MenuNavigation = value;
            AutoSave();
        }
    }

    public int dailyRewardCount
    {
        get => m_dailyRewardCount;
        set
        {
            m_dailyRewardCount = value;
            AutoSave();
        }
    }

    public DateTime lastDailyReward
    {
        get
        {
            DateTime result;
            if (DateTime.TryParse(m_lastDailyReward, out result)) { return result; }

            // An empty or unparseable stored value reads as the current time.
            return DateTime.Now;
        }
        set
        {
            m_lastDailyReward = value.ToString();
            AutoSave();
        }
    }

    public StageScoreData[] stageData
    {
        // Returns a copy, so changing the array leaves the stored list alone; the setter likewise
        // copies its input.
        get => m_stageData.ToArray();
        set => m_stageData = new List<StageScoreData>(value);
    }

    public HardcoreMode.HardcoreScoreData[] hardcoreStageData
    {
        get => m_hardcoreStageData.ToArray();
        set => m_hardcoreStageData = new List<HardcoreMode.HardcoreScoreData>(value);
    }

    public int bullets
    {
        get => m_bullets;
        set
        {
            // Assigning the current value again neither publishes nor saves.
            if (value == m_bullets) { return; }
            m_bullets = value;
            bulletsSubject.OnNext(value);
            AutoSave();
        }
    }

    public int life
    {
        // With infinite lives the getter reports 999 and the setter ignores writes, leaving m_life
        // untouched.
        get => hasInfiniteLives ? 999 : m_life;
        set
        {
            if (hasInfiniteLives == true || value == m_life) return;
            m_life = value;
            lifeSubject.OnNext(value);
            AutoSave();
        }
    }

    public int money
    {
        get => m_money;
        set
        {
            if (value == m_money) return;
            m_money = value;
            moneySubject.OnNext(value);
            AutoSave();
        }
    }

    public bool gotPistol
    {
        get => m_gotPistol;
        set
        {
            if (m_gotPistol == value) { return; }
            m_gotPistol = value;
            gotPistolSubject.OnNext(value);
            AutoSave();
        }
    }

    public bool hasInfiniteLives
    {
        get => m_infiniteLives;
        set
        {
            m_infiniteLives = value;
            AutoSave();
        }
    }

    public void AddScoreData(StageScoreData scoreData)
    {
        // One entry per levelIndex. A new score replaces the stored one only if strictly higher:
        // storing 500 over 500 keeps the old entry, while 600 replaces it.
        var index = m_stageData.FindIndex(s => s.levelIndex == scoreData.levelIndex);

        if (index >= 0)
        {
            if (scoreData.score > m_stageData[index].score)
            {
                m_stageData[index] = scoreData;
            }
        }
        else
        {
            m_stageData.Add(scoreData);
        }

        // Saves even when the score was not higher and nothing changed.
        AutoSave();
    }

    public void AddScoreData(HardcoreMode.HardcoreScoreData hardcoreScoreData)
    {
        // Entries are matched by levelBuildIndex and combined through HardcoreScoreData.Merge,
        // with the new data passed first.
        var index = m_hardcoreStageData.FindIndex(s => s.levelBuildIndex == hardcoreScoreData.levelBuildIndex);

        if (index >= 0)
        {
            var oldHardcoreScoreData = m_hardcoreStageData[index];
            m_hardcoreStageData[index] = HardcoreMode.HardcoreScoreData.Merge(hardcoreScoreData, oldHardcoreScoreData);
        }
        else
        {
            m_hardcoreStageData.Add(hardcoreScoreData);
        }

        AutoSave();
    }

    void AutoSave()
    {
        if (autoSave == true)
        {
            Save();
        }
    }

    [Button]
    public void Save()
    {
        // OnSave fires only after PlayerPrefs holds the new JSON.
        var jsonInventory = JsonUtility.ToJson(this);
        PlayerPrefs.SetString(playerPrefsKey, jsonInventory);

        if (OnSave != null)
        {
            OnSave();
        }
    }

    public static Inventory Load(string playerPrefsKey = DefaultPlayerPrefsKey)
    {
        if (PlayerPrefs.HasKey(playerPrefsKey) == false)
        {
            // With no saved entry, a fresh inventory is returned without being written.
            return new Inventory(playerPrefsKey);
        }

        var jsonInventory = PlayerPrefs.GetString(playerPrefsKey);
        Debug.Log("Inventario inicializado: " + jsonInventory);

        var inventory = JsonUtility.FromJson<Inventory>(jsonInventory);
        // The key is restored here because it is not part of the JSON.
        inventory.playerPrefsKey = playerPrefsKey;

        return inventory;
    }

    /// <summary>
    /// These go through the property setters, so they publish and auto save just like a direct
    /// assignment.
    /// </summary>
    public void AddMoney(int amount) => money += amount;

    public void SpendMoney(int amount) => money -= amount;

    public void AddBullet(int amount) => bullets += amount;

    public void SpendBullet(int amount) => bullets -= amount;

    public IObservable<int> LifeAsObservable() => lifeSubject;

    public IObservable<int> MoneyAsObservable() => moneySubject;

    public IObservable<int> BulletsAsObservable() => bulletsSubject;

    public IObservable<bool> GotPistolAsObservable() => gotPistolSubject;

    private void InvokeLifeSubject(int newLife)
    {
        lifeSubject.OnNext(newLife);
    }

    private void InvokeMoneySubject(int newMoney)
    {
        moneySubject.OnNext(newMoney);
    }

    private void InvokeBulletsSubject(int newBullets)
    {
        bulletsSubject.OnNext(newBullets);
    }
}
