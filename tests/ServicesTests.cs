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

/// <summary>
/// The services and data: inventory, clues, collectables and their cloud sync, the promotion,
/// audio, dialogs and the serial check (through the licence server stand-in, as HTTP proxy).
/// </summary>
public class ServicesTests
{
    const string Collectables = "collectableProgress";
    const string InventoryKey = "services test inventory";

    readonly List<string> keys = new List<string>();
    NativePluginsCloudSave cloud;
    Process licenceServer;

    [OneTimeSetUp]
    public void StartLicenceServer()
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_DIR")))
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_DIR", Path.Combine(Path.GetTempPath(), "services-tests-" + Guid.NewGuid()));

        var root = TestContext.CurrentContext.TestDirectory;
        while (File.Exists(Path.Combine(root, "Game.slnx")) == false)
            root = Path.GetDirectoryName(root);
        var port = FreePort();
        licenceServer = Process.Start(new ProcessStartInfo("dotnet", $"run --project \"{Path.Combine(root, "stubs", "LicenceServer")}\" -- {port}") { RedirectStandardOutput = true });
        string line;
        while ((line = licenceServer.StandardOutput.ReadLine()) != null && line.Contains("listening") == false) { }
        Assert.IsNotNull(line, "licence server did not start");
        // Before any request: HttpClient reads the proxy once.
        Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + port);
        Environment.SetEnvironmentVariable("NO_PROXY", "127.0.0.1,localhost");
        cloud = new NativePluginsCloudSave();
    }

    [OneTimeTearDown]
    public void StopLicenceServer()
    {
        licenceServer?.Kill(true);
        Environment.SetEnvironmentVariable("HTTP_PROXY", null);
    }

    [TearDown]
    public void CleanUp()
    {
        keys.ForEach(PlayerPrefs.DeleteKey);
        keys.Clear();
        Host.ResetScene();
    }

    string Key(string key)
    {
        keys.Add(key);
        PlayerPrefs.DeleteKey(key);
        return key;
    }

    /// <summary>
    /// Steps frames until the condition holds, on the wall clock: it waits on HTTP.
    /// </summary>
    static bool StepUntil(Func<bool> condition)
    {
        var clock = Stopwatch.StartNew();
        while (condition() == false && clock.Elapsed.TotalSeconds < 20)
        {
            Host.Step();
            Thread.Sleep(5);
        }
        return condition();
    }

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Test]
    public void Inventory_SavesAndLoadsThroughPlayerPrefs()
    {
        var inventory = new Inventory(Key(InventoryKey)) { money = 50, life = 3 };
        inventory.AddScoreData(new StageScoreData { levelIndex = 3, score = 10, clueFound = true });
        inventory.AddScoreData(new StageScoreData { levelIndex = 3, score = 5 });
        inventory.AddScoreData(new StageScoreData { levelIndex = 4, score = 7 });
        inventory.AddScoreData(new StageScoreData { levelIndex = 4, score = 9 });
        inventory.AddScoreData(new HardcoreScoreData(40, 12, TimeSpan.FromSeconds(30)));
        inventory.AddScoreData(new HardcoreScoreData(40, 9, TimeSpan.FromSeconds(45)));
        inventory.hasInfiniteLives = true;
        inventory.life = 1;

        var loaded = Inventory.Load(InventoryKey);

        Assert.AreEqual(50, loaded.money);
        Assert.AreEqual(999, loaded.life);
        loaded.hasInfiniteLives = false;
        Assert.AreEqual(3, loaded.life);
        CollectionAssert.AreEqual(new[] { 10, 9 }, loaded.stageData.Select(s => s.score));
        Assert.IsTrue(loaded.stageData[0].clueFound);
        var hardcore = loaded.hardcoreStageData.Single();
        Assert.AreEqual(9, hardcore.movesCounter);
        Assert.AreEqual(30, hardcore.time.TotalSeconds, 0.01);
    }

    [Test]
    public void GameplayInventory_SpendsRunMoneyFirst_AndSaveFoldsItIn()
    {
        var saved = new Inventory(Key(InventoryKey)) { money = 50 };
        var gameplay = new GameplayInventory(saved, new TemporaryInventory());
        var heard = 0;
        gameplay.MoneyAsObservable().Subscribe(money => heard = money);

        gameplay.AddMoney(20);
        gameplay.SpendMoney(30);
        Assert.AreEqual(40, saved.money);
        gameplay.AddMoney(15);
        Assert.AreEqual(55, heard);
        Assert.AreEqual(40, saved.money);

        gameplay.Save();
        Assert.AreEqual(55, saved.money);
        Assert.AreEqual(55, gameplay.money);
    }

    [Test]
    public void HardcoreScoreData_Merges_AndTimesAreFormatted()
    {
        var unset = new HardcoreScoreData(0, 12, TimeSpan.FromSeconds(-1)) { gotTimeBonus = true };
        var merged = HardcoreScoreData.Merge(unset, new HardcoreScoreData(40, 15, TimeSpan.FromSeconds(42.5)));

        Assert.AreEqual(40, merged.levelBuildIndex);
        Assert.AreEqual(12, merged.movesCounter);
        Assert.AreEqual(42.5, merged.time.TotalSeconds, 0.001);
        Assert.IsTrue(merged.gotTimeBonus);
        Assert.IsFalse(merged.gotMoveCounterBonus);
        Assert.AreEqual("01:05:34", HardcoreStringFormatter.TimeToString(TimeSpan.FromMilliseconds(65345)));
        Assert.AreEqual("-00:02:07", HardcoreStringFormatter.TimeToString(TimeSpan.FromMilliseconds(-2007)));
        Assert.AreEqual("3/10 Turns", HardcoreStringFormatter.TurnCounterToString(3, 10));
    }

    [Test]
    public void ClueNotification_ShowsANewClue_UntilDismissed()
    {
        var chapter = ScriptableObject.CreateInstance<Chapter>();
        chapter.index = 1;
        chapter.stages = new[] { 11, 12 }.Select(buildIndex =>
        {
            var stage = ScriptableObject.CreateInstance<Stage>();
            stage.buildIndex = buildIndex;
            return stage;
        }).ToArray();
        var stages = ScriptableObject.CreateInstance<AllStages>();
        stages.chapters = new[] { chapter };
        var inventory = new Inventory(Key(InventoryKey));
        inventory.AddScoreData(new StageScoreData { levelIndex = 12, clueFound = true });
        var clues = new ClueNotification(inventory, stages, Key("services test clues"));
        var dismissed = new List<int>();
        clues.OnNotificationDismissObservable.Subscribe(dismissed.Add);

        Assert.IsTrue(clues.HasNotificationFor(1));
        clues.DismissNotificationFor(1);

        CollectionAssert.AreEqual(new[] { 1 }, dismissed);
        Assert.IsFalse(new ClueNotification(inventory, stages, "services test clues").HasNotificationFor(1));
    }

    [Test]
    public void CollectableProgress_StoresAKeyOnce_AndSaves()
    {
        Key(CollectableProgress.SAVE_KEY);
        var progress = new CollectableProgress(new CollectableMigration(cloud));
        var reported = new List<string>();
        progress.OnProgressReported += reported.Add;

        progress.StoreKey("bone");
        progress.StoreKey("bone");

        CollectionAssert.AreEqual(new[] { "bone" }, reported);
        Assert.IsTrue(new CollectableProgress(new CollectableMigration(cloud)).HasKey("bone"));
    }

    [Test]
    public void CollectableMigration_MovesTheLegacyKeysOnTheDevice_AndDeletesThem()
    {
        Key(CollectableProgress.SAVE_KEY);
        var legacy = CollectableMigration.GetAllKeys().Skip(3).Take(2).Select(Key).ToArray();
        legacy.ToList().ForEach(key => PlayerPrefs.SetInt(key, 1));
        cloud.SetList(Collectables, new List<string>());

        var progress = new CollectableProgress(new CollectableMigration(cloud));

        CollectionAssert.AreEqual(legacy, progress.keyList);
        Assert.IsFalse(legacy.Any(PlayerPrefs.HasKey));
        Assert.AreEqual(string.Join("|", legacy), PlayerPrefs.GetString(CollectableProgress.SAVE_KEY));
    }

    [Test]
    public void CollectableSync_PushesNewKeys_AndReadsTheCloudOnInitialiseAndOnExternalChange()
    {
        Key(CollectableProgress.SAVE_KEY);
        Key(CollectableProgressSyncService.LAST_SAVE_TIME);
        cloud.SetList(Collectables, new List<string> { "knife" });
        var progress = new CollectableProgress(new CollectableMigration(cloud));
        new CollectableProgressSyncService(cloud, progress);
        cloud.Initialize();
        CollectionAssert.AreEqual(new[] { "knife" }, progress.keyList);

        progress.StoreKey("bone");
        CollectionAssert.AreEqual(new[] { "knife", "bone" }, cloud.GetList(Collectables));

        CloudKeyValueStore.SimulateExternalChange(Collectables, new List<string> { "radio" });
        CollectionAssert.AreEqual(new[] { "radio" }, progress.keyList);
        cloud.SetList(Collectables, new List<string>());
    }

    [TestCase("promotion")]
    [TestCase("empty")]
    [TestCase("missing")]
    public void DynamicPromotionService_InitializesFromRemoteConfig(string remoteConfig)
    {
        var port = FreePort();
        var requests = new List<string>();
        using var server = new HttpListener();
        server.Prefixes.Add($"http://127.0.0.1:{port}/");
        server.Start();
        Task.Run(() =>
        {
            while (server.IsListening)
            {
                var context = server.GetContext();
                lock (requests) requests.Add(context.Request.Url.AbsolutePath);
                context.Response.ContentLength64 = 3;
                context.Response.OutputStream.Write(new byte[] { 1, 2, 3 });
                context.Response.Close();
            }
        });
        var banners = $"http://127.0.0.1:{port}/{Guid.NewGuid()}";
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        if (remoteConfig != "missing")
            File.WriteAllText(file, remoteConfig == "empty" ? "{\"promotion\": \"\"}" :
                $"{{\"promotion\": {{\"outsideBannerImage\": \"{banners}/out.png\", \"insideBannerImage\": \"{banners}/in.png\", \"productID\": \"pack\", \"items\": {{\"coins\": 100}}}}}}");
        Environment.SetEnvironmentVariable("FIREBASE_REMOTE_CONFIG_FILE", file);

        var service = new DynamicPromotionService(new DynamicPromotionServerSetup());

        Assert.IsTrue(StepUntil(() => service.hasInitialized));
        Environment.SetEnvironmentVariable("FIREBASE_REMOTE_CONFIG_FILE", null);
        File.Delete(file);
        Assert.AreEqual(remoteConfig == "promotion", service.hasPromotion);
        if (remoteConfig != "promotion")
            return;
        Assert.AreEqual("pack", service.promotionData.productID);
        Assert.AreEqual(100, service.promotionData.items.coins);
        var cachedAtOnce = false;
        FileCachero.Load(service.promotionData.outsideBannerImage).Subscribe(_ => cachedAtOnce = true);
        Assert.IsTrue(cachedAtOnce);
        lock (requests) CollectionAssert.AreEqual(new[] { "out.png", "in.png" }, requests.Select(Path.GetFileName));
    }

    [Test]
    public void AudioManager_PlaysByName_AndLogsAMissingName()
    {
        var audioManager = Object.Instantiate(Resources.Load<AudioManager>("Prefabs/AudioManager"));
        var home = audioManager.GetAudioSource("trilha/home");

        audioManager.Play("trilha/home");
        Assert.IsTrue(home.isPlaying);
        Assert.IsFalse(audioManager.GetAudioSource("trilha/road").isPlaying);
        Host.RunSeconds(home.clip.length + 1);
        Assert.IsFalse(home.isPlaying);

        var errors = new List<string>();
        Action<LogType, string> onLog = (type, text) => { if (type == LogType.Error) errors.Add(text); };
        Debug.onLog += onLog;
        audioManager.Play("trilha/nowhere");
        Debug.onLog -= onLog;
        StringAssert.Contains("trilha/nowhere", errors.Single());
    }

    [Test]
    public void AudioGroup_PlaysInSequence_AndWraps()
    {
        var clips = new[] { "step 1", "step 2" }.Select(name => AudioClip.Create(name, 4410, 1, 44100, false)).ToArray();
        var group = new AudioGroup { name = "steps", audios = clips.Select(clip => new Audio { name = clip.name, clip = clip }).ToArray() };
        var played = new List<AudioClip>();

        for (var i = 0; i < 3; i++)
        {
            group.Play();
            played.Add(group.audioSource.clip);
        }

        CollectionAssert.AreEqual(new[] { clips[0], clips[1], clips[0] }, played);
        Assert.IsTrue(group.isPlaying);
    }

    [Test]
    public void BackgroundMusicSystem_FadesInTheTrackOfEachSceneLoaded()
    {
        var audioManager = Object.Instantiate(Resources.Load<AudioManager>("Prefabs/AudioManager"));
        Object.DontDestroyOnLoad(audioManager.gameObject);
        new BackgroundMusicSystem(audioManager).Initialize();

        foreach (var (scene, track) in new[] { (2, "trilha/main menu"), (40, "trilha/hardcore"), (11, "trilha/industry") })
        {
            SceneManager.LoadScene(scene);
            Host.RunSeconds(2.5f);
            foreach (var audio in audioManager.audios)
            {
                Assert.IsTrue(audio.audioSource.isPlaying);
                Assert.AreEqual(audio.name == track ? 1 : 0, audio.audioSource.volume, 0.01, audio.name);
            }
        }
    }

    [Test]
    public void DialogData_GivesItsLinesInTheCurrentLanguage()
    {
        var dialog = ScriptableObject.CreateInstance<DialogData>();
        var lines = new[] { "Ending/1", "Ending/2" };
        dialog.dialogs = lines.Select(key => new LocalizedString(key)).ToArray();
        var localization = LocalizationService.instance;
        Key("language");

        foreach (var language in new[] { localization.languages[1], localization.defaultLanguage })
        {
            localization.SetCurrentLanguage(language);
            var expected = lines.Select(key => language.TryGet(key, out var text) ? text : null).ToArray();
            CollectionAssert.AreEqual(expected, (string[])dialog);
            CollectionAssert.AreEqual(expected, dialog.Stringfy());
        }
    }

    [Test]
    public void SerialValidation_ShowsTheLicenceServersRefusal_AndStaysLocked()
    {
        var validation = new GameObject("SerialValidation").AddComponent<SerialValidation>();
        validation.errorText = new GameObject("Error").AddComponent<TextMeshProUGUI>();
        validation.inputField = new GameObject("Code").AddComponent<TMP_InputField>();
        validation.tryValidateButton = new GameObject("Validate").AddComponent<Button>();
        var validated = false;
        validation.OnValidationSucess += () => validated = true;
        Host.Step();

        validation.inputField.text = " ABCD-1234 ";
        validation.tryValidateButton.Press();
        StepUntil(() => validation.errorText.text != string.Empty);

        Assert.AreEqual("invalid serial code", validation.errorText.text);
        Assert.IsTrue(validation.tryValidateButton.interactable);
        Assert.IsFalse(validated);
        Assert.IsFalse(validation.AlreadyValidated());
    }

    [Test]
    public void InventoryMigration_RunsTheMigrationsFromTheStoredVersion()
    {
        var stored = JObject.Parse(JsonUtility.ToJson(new Inventory(Key(InventoryKey)) { money = 7 }));
        stored[InventoryMigration.VERSION_KEY] = InventoryMigration.lastVersion;

        var migrated = InventoryMigration.Migrate(stored.ToString());

        CollectionAssert.IsEmpty(InventoryMigration.LoadMigratorsToVersion(InventoryMigration.lastVersion));
        Assert.AreEqual(7, JsonUtility.FromJson<Inventory>(migrated).money);
    }
}
