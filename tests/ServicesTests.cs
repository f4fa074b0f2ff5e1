/*
 * Tests inventory persistence and money rules, hardcore score merging and formatting, clue
 * notifications, collectable progress with its cloud list sync and legacy migration, remote
 * promotion setup, audio, dialog localisation, serial validation and inventory migration. Every
 * preference key a test touches goes through Key, which clears it at once and records it for
 * CleanUp to delete afterwards. One cloud save object serves the whole fixture, so collectable
 * tests reset its list when they leave it changed. StepUntil steps frames against wall time for
 * work that waits on HTTP.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using AudioSystem;
using DynamicPromotion.Cache;
using DynamicPromotion.Service;
using DynamicPromotion.Service.Implementation;
using HardcoreMode;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using Renbevan.LocalizationTool;
using SdkIntegration.CloudSave;
using Setups.Stages;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

/// <summary>Inventory, clues, collectables and cloud sync, promotion, audio, dialogs, serial check.</summary>
public class ServicesTests
{
    const string Collectables = "collectableProgress";
    const string InventoryKey = "test inventory";

    /// <summary>
    /// Filled by Key during a test and emptied by CleanUp.
    /// </summary>
    readonly List<string> keys = new List<string>();
    NativePluginsCloudSave cloud;

    [OneTimeSetUp]
    public void StartCloud() => cloud = new NativePluginsCloudSave();

    [SetUp]
    public void ForgetCollectables()
    {
        Key(CollectableProgress.SAVE_KEY);
        Key(CollectableProgressSyncService.LAST_SAVE_TIME);
    }

    [TearDown]
    public void CleanUp()
    {
        keys.ForEach(PlayerPrefs.DeleteKey);
        keys.Clear();
        Host.ResetScene();
    }

    /// <summary>
    /// Clears the key before the test uses it, records it for CleanUp, and returns it so the call
    /// can sit inline.
    /// </summary>
    string Key(string key)
    {
        keys.Add(key);
        PlayerPrefs.DeleteKey(key);
        return key;
    }

    // Wall clock: waits on HTTP.
    static bool StepUntil(Func<bool> condition)
    {
        // Polls for up to 20 seconds, stepping a frame and sleeping 5 ms between checks. It
        // returns the condition's final value, so a timeout shows as false.
        for (var clock = Stopwatch.StartNew(); condition() == false && clock.Elapsed.TotalSeconds < 20; Thread.Sleep(5))
            Host.Step();
        return condition();
    }

    [Test]
    public void Inventory_SavesAndLoads()
    {
        var inventory = new Inventory(Key(InventoryKey)) { money = 50, life = 3 };
        // The three scores for level 3 collapse into one record, which keeps the clue found by the
        // score-10 run.
        foreach (var score in new[] { 7, 10, 5 })
            inventory.AddScoreData(new StageScoreData { levelIndex = 3, score = score, clueFound = score == 10 });
        inventory.AddScoreData(new HardcoreScoreData(40, 12, TimeSpan.FromSeconds(30)));
        inventory.AddScoreData(new HardcoreScoreData(40, 9, TimeSpan.FromSeconds(45)));
        // Life is set to 1 while infinite lives are on, yet the loaded inventory reads 999 and
        // then 3 once they are off. That assignment is expected to leave the stored count alone.
        inventory.hasInfiniteLives = true;
        inventory.life = 1;

        // No Save call comes before this Load, so the changes above are expected to be written as
        // they happen.
        var loaded = Inventory.Load(InventoryKey);

        Assert.AreEqual(50, loaded.money);
        Assert.AreEqual(999, loaded.life);
        loaded.hasInfiniteLives = false;
        Assert.AreEqual(3, loaded.life);
        Assert.IsTrue(loaded.stageData.Single().clueFound);
        var hardcore = loaded.hardcoreStageData.Single();
        // The two runs of build 40 merge to the fewer moves, 9, and the shorter time, 30 seconds.
        Assert.AreEqual(9, hardcore.movesCounter);
        Assert.AreEqual(30, hardcore.time.TotalSeconds, 0.01);
    }

    [Test]
    public void GameplayInventory_SpendsRunMoneyFirst()
    {
        var saved = new Inventory(Key(InventoryKey)) { money = 50 };
        var gameplay = new GameplayInventory(saved, new TemporaryInventory());
        // Run money is spent first. The 20 earned covers 20 of the 30, and the other 10 comes from
        // the saved 50, leaving 40. Adding 15 makes 55 in total, which only Save writes back to
        // the saved inventory.
        gameplay.AddMoney(20);
        gameplay.SpendMoney(30);
        gameplay.AddMoney(15);
        Assert.AreEqual(40, saved.money);
        Assert.AreEqual(55, gameplay.money);

        gameplay.Save();
        Assert.AreEqual(55, saved.money);
    }

    [Test]
    public void HardcoreScoreData_MergesAndFormats()
    {
        // The merge keeps the non-zero build index 40, the lower moves 12 and the time bonus. The
        // negative time is not kept, so 42.5 seconds wins.
        var merged = HardcoreScoreData.Merge(
            new HardcoreScoreData(0, 12, TimeSpan.FromSeconds(-1)) { gotTimeBonus = true },
            new HardcoreScoreData(40, 15, TimeSpan.FromSeconds(42.5)));

        Assert.AreEqual(40, merged.levelBuildIndex);
        Assert.AreEqual(12, merged.movesCounter);
        Assert.AreEqual(42.5, merged.time.TotalSeconds, 0.001);
        Assert.IsTrue(merged.gotTimeBonus);
        // Time is formatted as minutes, seconds and hundredths. 65345 ms gives 01:05:34, and -2050
        // ms gives -00:02:05 with the sign in front.
        Assert.AreEqual("01:05:34", HardcoreStringFormatter.TimeToString(TimeSpan.FromMilliseconds(65345)));
        Assert.AreEqual("-00:02:05", HardcoreStringFormatter.TimeToString(TimeSpan.FromMilliseconds(-2050)));
        Assert.AreEqual("3/10 Turns", HardcoreStringFormatter.TurnCounterToString(3, 10));
    }

    [Test]
    public void ClueNotification_ShowsNewClue_UntilDismissed()
    {
        var chapter = ScriptableObject.CreateInstance<Chapter>();
        chapter.index = 1;
        chapter.stages = new[] { ScriptableObject.CreateInstance<Stage>(), ScriptableObject.CreateInstance<Stage>() };
        chapter.stages[1].buildIndex = 12;
        var stages = ScriptableObject.CreateInstance<AllStages>();
        stages.chapters = new[] { chapter };
        var inventory = new Inventory(Key(InventoryKey));
        // A clue found in build 12, the second stage of chapter 1, raises a notification for that
        // chapter.
        inventory.AddScoreData(new StageScoreData { levelIndex = 12, clueFound = true });
        var clues = new ClueNotification(inventory, stages, Key("clues"));
        var dismissed = -1;
        clues.OnNotificationDismissObservable.Subscribe(index => dismissed = index);

        Assert.IsTrue(clues.HasNotificationFor(1));
        clues.DismissNotificationFor(1);

        Assert.AreEqual(1, dismissed);
        // A fresh instance over the same key sees the dismissal, so it was persisted under that
        // key.
        Assert.IsFalse(new ClueNotification(inventory, stages, "clues").HasNotificationFor(1));
    }

    [Test]
    public void CollectableProgress_StoresAKeyOnce_AndSaves()
    {
        var progress = new CollectableProgress(new CollectableMigration(cloud));
        var reported = 0;
        progress.OnProgressReported += _ => reported++;

        progress.StoreKey("bone");
        // Storing the same key twice reports progress only once.
        progress.StoreKey("bone");

        Assert.AreEqual(1, reported);
        Assert.IsTrue(new CollectableProgress(new CollectableMigration(cloud)).HasKey("bone"));
    }

    [Test]
    public void CollectableMigration_MovesLegacyKeys()
    {
        // The fourth and fifth legacy keys are registered for cleanup and set, and the cloud list
        // is emptied. Migration must then take them from local preferences.
        var legacy = CollectableMigration.GetAllKeys().Skip(3).Take(2).Select(Key).ToArray();
        legacy.ToList().ForEach(key => PlayerPrefs.SetInt(key, 1));
        cloud.SetList(Collectables, new List<string>());

        var progress = new CollectableProgress(new CollectableMigration(cloud));

        CollectionAssert.AreEqual(legacy, progress.keyList);
        Assert.IsFalse(legacy.Any(PlayerPrefs.HasKey));
        // Migrated keys are removed from preferences and saved as one string joined with '|'.
        Assert.AreEqual(string.Join("|", legacy), PlayerPrefs.GetString(CollectableProgress.SAVE_KEY));
    }

    [Test]
    public void CollectableSync_PushesAndReads()
    {
        cloud.SetList(Collectables, new List<string> { "knife" });
        var progress = new CollectableProgress(new CollectableMigration(cloud));
        new CollectableProgressSyncService(cloud, progress);
        // Initialising the cloud reads its existing list into the progress.
        cloud.Initialize();
        CollectionAssert.AreEqual(new[] { "knife" }, progress.keyList);

        progress.StoreKey("bone");
        // Storing a key pushes the whole list to the cloud.
        CollectionAssert.AreEqual(new[] { "knife", "bone" }, cloud.GetList(Collectables));

        // Another device's list lacks what was found here: the two are merged, nothing is lost.
        CloudKeyValueStore.SimulateExternalChange(Collectables, new List<string> { "radio" });
        CollectionAssert.AreEqual(new[] { "knife", "bone", "radio" }, progress.keyList);
        // The cloud object is shared by the fixture, so its list is emptied for the tests after
        // this one.
        cloud.SetList(Collectables, new List<string>());
    }

    [TestCase("promotion"), TestCase("empty"), TestCase("malformed"), TestCase("missing")]
    public void DynamicPromotion_InitializesFromRemoteConfig(string remoteConfig)
    {
        // A free port and a random path keep this listener apart from any other.
        var banners = $"http://127.0.0.1:{TestSetup.FreePort()}/{Guid.NewGuid()}/";
        var requests = new List<string>();
        using var server = new HttpListener();
        server.Prefixes.Add(banners);
        server.Start();
        // The background loop records each requested file name and answers with three bytes.
        Task.Run(() =>
        {
            while (server.IsListening)
            {
                var context = server.GetContext();
                lock (requests) requests.Add(Path.GetFileName(context.Request.Url.AbsolutePath));
                context.Response.Close(new byte[] { 1, 2, 3 }, true);
            }
        });
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        // Four cases are covered: a full promotion, an empty value, a value that is not valid
        // JSON, and no file at all.
        if (remoteConfig != "missing")
            File.WriteAllText(file, remoteConfig == "empty" ? "{\"promotion\": \"\"}" : remoteConfig == "malformed" ? "{\"promotion\": \"{coins\"}" :
                $"{{\"promotion\": {{\"outsideBannerImage\": \"{banners}out.png\", \"insideBannerImage\": \"{banners}in.png\", \"productID\": \"pack\", \"items\": {{\"coins\": 100}}}}}}");
        Environment.SetEnvironmentVariable("FIREBASE_REMOTE_CONFIG_FILE", file);
        var faulted = false;
        // An error log marks the fetch as faulted.
        Action<LogType, string> onLog = (type, text) => faulted |= type == LogType.Error;
        Debug.onLog += onLog;

        var service = new DynamicPromotionService(new DynamicPromotionServerSetup());

        // For the missing file the wait also lasts until the error is logged.
        Assert.IsTrue(StepUntil(() => service.hasInitialized && (faulted || remoteConfig != "missing")));
        Debug.onLog -= onLog;
        Environment.SetEnvironmentVariable("FIREBASE_REMOTE_CONFIG_FILE", null);
        File.Delete(file);
        Assert.AreEqual(remoteConfig == "missing", faulted, "only a missing file faults the fetch");
        Assert.AreEqual(remoteConfig == "promotion", service.hasPromotion);
        if (remoteConfig != "promotion")
            return;
        Assert.AreEqual("pack", service.promotionData.productID);
        Assert.AreEqual(100, service.promotionData.items.coins);
        var cached = false;
        // The subscription completes before the assertion, so the banner must already be cached.
        FileCachero.Load(service.promotionData.outsideBannerImage).Subscribe(_ => cached = true);
        Assert.IsTrue(cached);
        // Both banners are downloaded during initialisation, outside first.
        lock (requests) CollectionAssert.AreEqual(new[] { "out.png", "in.png" }, requests);
    }

    [Test]
    public void AudioManager_PlaysByName()
    {
        var audioManager = Object.Instantiate(Resources.Load<AudioManager>("Prefabs/AudioManager"));
        var home = audioManager.GetAudioSource("trilha/home");

        audioManager.Play("trilha/home");
        Assert.IsTrue(home.isPlaying);

        var error = "";
        Action<LogType, string> onLog = (type, text) => error += text;
        Debug.onLog += onLog;
        // Playing an unknown name logs a message that names it.
        audioManager.Play("trilha/nowhere");
        Debug.onLog -= onLog;
        StringAssert.Contains("trilha/nowhere", error);
    }

    [Test]
    public void AudioGroup_PlaysInSequence_AndWraps()
    {
        // Two clips of one tenth of a second each.
        var clips = new[] { "step", "stop" }.Select(name => AudioClip.Create(name, 4410, 1, 44100, false)).ToArray();
        var group = new AudioGroup { audios = clips.Select(clip => new Audio { clip = clip }).ToArray() };

        // Three plays go through both clips and wrap back to the first.
        var played = Enumerable.Range(0, 3).Select(_ => { group.Play(); return group.audioSource.clip; }).ToArray();

        CollectionAssert.AreEqual(new[] { clips[0], clips[1], clips[0] }, played);
    }

    [Test]
    public void BackgroundMusic_FadesToTheScenesTrack()
    {
        var audioManager = Object.Instantiate(Resources.Load<AudioManager>("Prefabs/AudioManager"));
        // The manager must survive the scene loads below to carry the music across them.
        Object.DontDestroyOnLoad(audioManager.gameObject);
        new BackgroundMusicSystem(audioManager).Initialize();

        foreach (var (scene, track) in new[] { (2, "trilha/main menu"), (40, "trilha/hardcore"), (11, "trilha/industry") })
        {
            SceneManager.LoadScene(scene);
            // After 2.5 seconds only the scene's track is at full volume and every other track is
            // silent.
            Host.RunSeconds(2.5f);
            foreach (var audio in audioManager.audios)
                Assert.AreEqual(audio.name == track ? 1 : 0, audio.audioSource.volume, 0.01, audio.name);
        }
    }

    [Test]
    public void DialogData_GivesLocalizedLines()
    {
        var dialog = ScriptableObject.CreateInstance<DialogData>();
        var lines = new[] { "Ending/1", "Ending/2" };
        dialog.dialogs = lines.Select(key => new LocalizedString(key)).ToArray();
        var localization = LocalizationService.instance;
        // The language key is registered for cleanup because switching language may store it.
        Key("language");

        var language = localization.defaultLanguage;
        localization.SetCurrentLanguage(language);

        // A line missing from the language falls back to its key.
        var expected = lines.Select(key => language.TryGet(key, out var text) ? text : key);
        CollectionAssert.AreEqual(expected, (string[])dialog);
        CollectionAssert.AreEqual(expected, dialog.Stringfy());
    }

    [Test]
    public void SerialValidation_ShowsRefusal_StaysLocked()
    {
        var validation = new GameObject().AddComponent<SerialValidation>();
        validation.errorText = new GameObject().AddComponent<TextMeshProUGUI>();
        validation.inputField = new GameObject().AddComponent<TMP_InputField>();
        validation.tryValidateButton = new GameObject().AddComponent<Button>();
        // A successful validation would fail the test.
        validation.OnValidationSucess += Assert.Fail;
        Host.Step();

        validation.inputField.text = " ABCD-1234 ";
        validation.tryValidateButton.Press();
        // The refusal arrives asynchronously, so frames are stepped until the error text is
        // filled.
        StepUntil(() => validation.errorText.text != string.Empty);

        Assert.AreEqual("invalid serial code", validation.errorText.text);
        Assert.IsFalse(validation.AlreadyValidated());
    }

    [Test]
    public void InventoryMigration_RunsFromStoredVersion()
    {
        var stored = JObject.Parse(JsonUtility.ToJson(new Inventory(Key(InventoryKey)) { money = 7 }));
        // Stamping the latest version means no migrator has to run, and LoadMigratorsToVersion
        // returns none for it.
        stored[InventoryMigration.VERSION_KEY] = InventoryMigration.lastVersion;

        var migrated = InventoryMigration.Migrate(stored.ToString());

        CollectionAssert.IsEmpty(InventoryMigration.LoadMigratorsToVersion(InventoryMigration.lastVersion));
        // The money survives the migration untouched.
        Assert.AreEqual(7, JsonUtility.FromJson<Inventory>(migrated).money);
    }
}
