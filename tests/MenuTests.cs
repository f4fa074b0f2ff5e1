/*
 * Builds the main menu's scene by hand for each test, then presses buttons, swipes, clicks tiles
 * and reads back texts, lock images and animator flags. Clean runs before and after every test. It
 * leaves build index 2 active, the default language, full volume and none of the stored preference
 * keys. Scene saves an Inventory before the SceneContext comes up, so the bindings made on
 * activation see that progress. Stages goes one step further and opens the stages menu from the
 * main menu. Progress is the shared fixture whose stages, clues and hardcore record the tile and
 * clue tests read back.
 */
using System;
using System.IO;
using System.Linq;
using HardcoreMode;
using Menus.MainMenu;
using Menus.MainMenu.Clues;
using MyGames.Menus;
using NUnit.Framework;
using Renbevan.LocalizationTool;
using Setups.Stages;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;
using Text = TMPro.TextMeshProUGUI;

/// <summary>
/// The main menu and the menus it opens, in a scene assembled as the main menu's: a camera, a MenuManager,
/// the prefabs, and a SceneContext with MainMenuInstaller under the ProjectContext's services.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// Preference keys the tests may write: the saved inventory, clue notifications, life
    /// production's start time, the volume switch and the language. Clean deletes each one so no
    /// test sees another's leftovers.
    /// </summary>
    static readonly string[] keys = { Inventory.DefaultPlayerPrefsKey, "clueNotification", LifeProduction.PREFS_KEY, "game volume", "language" };

    /// <summary>
    /// Being both SetUp and TearDown, this still resets the scene and the keys after a test that
    /// fails half way.
    /// </summary>
    [SetUp, TearDown]
    public void Clean()
    {
        Host.ResetScene();
        // Index 2 is the scene the tests treat as the main menu. A story press with the tutorial
        // done, a play with no lives, and the end of the ending all leave it active or return to
        // it.
        SceneManager.LoadScene(2);
        // The language is set before the keys are deleted, so anything this stores under the
        // language key is removed as well.
        LocalizationService.instance.SetCurrentLanguage(LocalizationService.instance.defaultLanguage);
        Array.ForEach(keys, PlayerPrefs.DeleteKey);
        // The settings test mutes the listener through the volume switch, so full volume is put
        // back here.
        AudioListener.volume = 1;
    }

    /// <summary>
    /// Saves a starting inventory, adds a tagged camera and a MenuManager, and instantiates each
    /// named prefab from Resources/Prefabs. Only then does it bring up the SceneContext.
    /// </summary>
    static void Scene(Action<Inventory> setup, params string[] prefabs)
    {
        // Three lives and the mechanics tutorial done are the defaults every setup starts from.
        // The life production test expects 4 lives after one produced life for this reason.
        var inventory = new Inventory(Inventory.DefaultPlayerPrefsKey, false) { life = 3, tutorialGameMechanics = true };
        setup?.Invoke(inventory);
        // The inventory is never handed to the context, so saving it is the only way this progress
        // reaches the scene.
        inventory.Save();
        // The MainCamera tag is what makes this camera Camera.main.
        new GameObject("Camera", typeof(Camera)).tag = "MainCamera";
        new GameObject("MenuManager", typeof(MenuManager));
        foreach (var prefab in prefabs)
            Object.Instantiate(Resources.Load<GameObject>("Prefabs/" + prefab));
        var context = new GameObject("SceneContext");
        // The context is kept inactive until MainMenuInstaller is in its Installers list, because
        // activation wakes the SceneContext and it installs whatever the list holds at that
        // moment.
        context.SetActive(false);
        context.AddComponent<SceneContext>().Installers.Add(context.AddComponent<MainMenuInstaller>());
        context.SetActive(true);
        // One step lets Start methods and the installed bindings run before the caller inspects
        // any menu.
        Host.Step();
    }

    /// <summary>
    /// With the default setup the mechanics tutorial counts as done, so the story press leads to
    /// the stages menu rather than to scene 68. Two more frames pass before StagesMenu.instance is
    /// read.
    /// </summary>
    static StagesMenu Stages(Action<Inventory> setup = null)
    {
        Scene(setup, "MainMenu");
        Press(MainMenu.instance, "storyModeButton");
        Host.Step();
        Host.Step();
        return StagesMenu.instance;
    }

    /// <summary>
    /// Chapter 1 finished with every clue and its first hardcore stage cleared; chapter 2's first three
    /// stages finished with their clues.
    /// </summary>
    static void Progress(Inventory inventory)
    {
        // Build indices 3 to 13 are eleven stages: the eight of chapter 1 and the first three of
        // chapter 2. Each is finished at score 2 with its clue, which is what the lock, ring and
        // clue counts below expect.
        for (var buildIndex = 3; buildIndex < 14; buildIndex++)
            inventory.AddScoreData(new StageScoreData { levelIndex = buildIndex, score = 2, finished = true, clueFound = true });
        // This is a hardcore record for build index 35: 4 turns in 30 seconds. Chapter 1's first
        // hardcore tile shows it as 4/8 Turns and 00:30:00, and that tile's play button loads this
        // index.
        inventory.AddScoreData(new HardcoreScoreData(35, 4, TimeSpan.FromSeconds(30)));
    }

    static T Resolve<T>() => ProjectContext.Instance.Container.Resolve<T>();

    /// <summary>
    /// Inactive objects are searched too, and the first match by object name wins. When nothing
    /// matches, First throws InvalidOperationException.
    /// </summary>
    static T Get<T>(Component root, string name) where T : Component =>
        root.GetComponentsInChildren<T>(true).First(c => c.name == name);

    /// <summary>
    /// This reads activeSelf, so a child that is enabled under a hidden parent still counts as
    /// shown.
    /// </summary>
    static bool Shown(Component root, string name) => Get<Transform>(root, name).gameObject.activeSelf;

    /// <summary>
    /// GetComponentsInChildren is called without includeInactive, so only active skull objects are
    /// counted.
    /// </summary>
    static int Skulls(Component root) => root.GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith("skull"));

    /// <summary>
    /// Each tile becomes '-' when its lockImage is shown and 'o' when open. For example, eight
    /// tiles with the last four locked give oooo----.
    /// </summary>
    static string Locks(Component[] tiles) => string.Concat(tiles.Select(t => Shown(t, "lockImage") ? '-' : 'o'));

    static string Note => LocalizationService.GetString("Hardcore/need all clues");

    static void Press(Component root, string button)
    {
        // The frame step first lets a menu opened by the previous action finish setting up before
        // its button is looked up.
        Host.Step();
        Get<Button>(root, button).Press();
    }

    /// <summary>
    /// Presses the pointer at one fraction of the screen height and releases it at another across
    /// two frames. Going from 0.3 to 0.6 is an upward drag.
    /// </summary>
    static void Swipe(float from, float to)
    {
        Input.SetMouse(new Vector3(500, Screen.height * from), true);
        Host.Step();
        Input.SetMouse(new Vector3(500, Screen.height * to), false);
        Host.Step();
    }

    [Test]
    public void MainMenu_ShowsTheFirstStageNotCompleted()
    {
        // Eleven finished stages make the fourth stage of chapter 2 the first one not completed.
        Scene(Progress, "MainMenu");

        Assert.AreEqual("Chapter 2 / Level 4", MainMenu.instance.currentStageText.text);
    }

    [TestCase(true)]
    [TestCase(false)]
    public void MainMenu_StoryButton_OpensTheStagesOrTheTutorial(bool tutorialDone)
    {
        Scene(i => i.tutorialGameMechanics = tutorialDone, "MainMenu");

        Press(MainMenu.instance, "storyModeButton");

        // A UnityEngine.Object converts to bool as whether it still exists. The stages menu must
        // therefore exist exactly when the tutorial is done; otherwise scene 68 is loaded instead.
        Assert.AreEqual(tutorialDone, (bool) StagesMenu.instance);
        Assert.AreEqual(tutorialDone ? 2 : 68, SceneManager.GetActiveScene().buildIndex);
    }

    [Test]
    public void MainMenu_LifeProduction_Begins_ShowsItsMenu_ThenGivesTheLife()
    {
        Scene(null, "MainMenu");
        var production = Resolve<LifeProduction>();

        // The first press starts producing. A second press while producing opens the production
        // menu instead.
        Press(MainMenu.instance, "openLifeProductionButton");
        Assert.IsTrue(production.isProducing);

        Press(MainMenu.instance, "openLifeProductionButton");
        Assert.IsTrue(LifeProductionMenu.instance);

        // Backdating the stored start by an hour, in round-trip format, lets the third press find
        // the production finished. The life goes from 3 to 4.
        PlayerPrefs.SetString(LifeProduction.PREFS_KEY, DateTime.UtcNow.AddHours(-1).ToString("o"));
        Press(MainMenu.instance, "openLifeProductionButton");
        Assert.IsFalse(production.isProducing);
        Assert.AreEqual(4, Resolve<Inventory>().life);
    }

    [TestCase(-1)]
    [TestCase(0)]
    public void MainMenu_DailyReward_OpensItsMenuOrPlaysItsSound(int days)
    {
        // A last reward a day ago leaves a reward to claim and opens the menu. A reward taken
        // today plays the not-available sound instead.
        Scene(i => i.lastDailyReward = DateTime.Now.AddDays(days), "MainMenu");

        Press(MainMenu.instance, "openDailyRewardButton");

        Assert.AreEqual(days < 0, (bool) DailyRewardMenu.instance);
        Assert.AreEqual(days == 0, Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && s.name.EndsWith("rewardNotAvailableSound")));
        if (days < 0)
        {
            // Claiming counts one reward and leaves none pending until the next day.
            Press(DailyRewardMenu.instance, "claimButton");
            Assert.AreEqual(1, Resolve<Inventory>().dailyRewardCount);
            Assert.IsFalse(Resolve<DailyRewardSystem>().HaveReward());
        }
    }

    [Test]
    public void MainMenu_Back_AsksBeforeQuitting()
    {
        Scene(null, "MainMenu");

        // Escape held for one frame stands for the back key. The answer is a yes/no dialog with
        // the exit text, not an immediate quit.
        Input.SetKey(KeyCode.Escape, true);
        Host.Step();
        Input.SetKey(KeyCode.Escape, false);
        Assert.AreEqual(LocalizationService.GetString("YesNo Dialog/exit level"), Get<Text>(YesNoDialogMenu.instance, "messageText").text);

        Press(YesNoDialogMenu.instance, "yesButton");
        Assert.IsTrue(Host.quitRequested);
    }

    [Test]
    public void StagesMenu_HasAPagePerChapter_AndSwipesWrapAround()
    {
        var menu = Stages();
        // Four chapters give four pages.
        Assert.AreEqual(4, menu.instantiatedChapters.Count);

        // An upward drag moves from page 0 to page 1.
        Swipe(0.3f, 0.6f);
        Assert.AreEqual(1, menu.currentPage);

        // Two downward drags from page 1 go to 0 and then wrap to the last page, 3.
        Swipe(0.6f, 0.3f);
        Swipe(0.6f, 0.3f);
        Assert.AreEqual(3, menu.currentPage);
    }

    [Test]
    public void StagesMenu_SwitchingToHardcoreWithCluesMissing_ShowsTheNote()
    {
        // The default progress has no clues at all, so switching chapter 1 to hardcore is refused
        // with the note.
        var menu = Stages();

        Press(menu.instantiatedChapters[0], "toggleHardcoreModeButton");

        Assert.AreEqual(Note, Get<Text>(SimpleNotificationMenu.instance, "messageText").text);
    }

    [Test]
    public void ChapterDisplay_OpensStoryTilesUpToTheNextStage_AndHardcoreTilesWithAllClues()
    {
        var pages = Stages(Progress).instantiatedChapters;

        // Chapter 1 has all its clues and one hardcore stage cleared, so two of its hardcore tiles
        // are open: the cleared one and the next. Chapter 2 lacks clues, so all of its hardcore
        // tiles stay locked.
        Assert.AreEqual("oooooooo", Locks(pages[0].stageDisplays));
        Assert.AreEqual("oooo----", Locks(pages[1].stageDisplays));
        Assert.AreEqual("oo------", Locks(pages[0].hardcoreStageDisplays));
        Assert.AreEqual("--------", Locks(pages[1].hardcoreStageDisplays));
    }

    [Test]
    public void ChapterDisplay_CountsTheCluesFound()
    {
        var page = Stages(Progress).instantiatedChapters[1];

        // Chapter 2 has three of its eight clues, and both numbers are shown with two digits.
        Assert.AreEqual("03", Get<Text>(page, "cluesFoundText").text);
        Assert.AreEqual("/08", Get<Text>(page, "totalCluesText").text);
    }

    [Test]
    public void ChapterDisplay_Toggle_SetsTheModeOnEveryPage()
    {
        var pages = Stages().instantiatedChapters;

        // Pressing the toggle on one page is expected to switch every page, so the checks run over
        // all of them.
        Press(pages[2], "toggleHardcoreModeButton");

        Assert.IsTrue(pages.All(p => p.GetComponent<Animator>().GetBool("isOnHardcoreMode")));
        Assert.IsTrue(pages.All(p => Get<Image>(p, "toggleHardcoreKnobImage").sprite.name.Contains("Enabled")));
    }

    [Test]
    public void ChapterDisplay_ShowClues_DismissesTheNotification()
    {
        var page = Stages(Progress).instantiatedChapters[1];
        // Chapter 2's freshly found clues raise the hasClue flag until the clues are opened.
        Assert.IsTrue(page.GetComponent<Animator>().GetBool("hasClue"));

        Press(page, "showCluesButton");

        Assert.IsTrue(ChapterCluesFoundMenu.instance);
        Assert.IsFalse(page.GetComponent<Animator>().GetBool("hasClue"));
        Assert.IsFalse(Resolve<ClueNotification>().HasNotificationFor(1));
    }

    [Test]
    public void ChapterCluesFoundMenu_ListsTheCluesFound_AndShowImageMenuShowsOne()
    {
        // No prefabs are needed here: the clues menu is shown directly from the chapter and the
        // resolved inventory.
        Scene(Progress);
        var chapter = Resolve<AllStages>().chapters[1];
        ChapterCluesFoundMenu.Show(chapter, Resolve<Inventory>());
        var clues = Get<Transform>(ChapterCluesFoundMenu.instance, "cluesContainer").GetComponentsInChildren<Button>();
        // Chapter 2 has three clues found, so the list holds three buttons. Pressing the second
        // shows the second stage's clue image.
        Assert.AreEqual(3, clues.Length);

        clues[1].Press();
        Host.Step();

        Assert.AreSame(chapter.stages[1].clueFile.image, ShowImageMenu.instance.image.sprite);
    }

    [Test]
    public void StageDisplay_ShowsLockSkullsAndRing_AndAClickOpensTheReport()
    {
        var tiles = Stages(Progress).instantiatedChapters[1].stageDisplays;

        // Only the fourth tile, the next stage to play, carries the red ring.
        Assert.AreEqual("---o----", string.Concat(tiles.Select(t => t.redRingTransform.gameObject.activeSelf ? 'o' : '-')));
        // Finished stages at score 2 show two skulls, and the unfinished fourth shows none.
        Assert.AreEqual(new[] { 2, 2, 2, 0 }, tiles.Take(4).Select(Skulls));

        // A click on a locked tile opens no report, while the finished third tile opens a report
        // titled Level 3.
        tiles[5].OnPointerClick(null);
        Assert.IsFalse(StageReportMenu.instance);
        tiles[2].OnPointerClick(null);
        Assert.AreEqual("Level 3", Get<Text>(StageReportMenu.instance, "levelTitleText").text);
    }

    [Test]
    public void HardcoreStageDisplay_ShowsItsScore_AndALockedOneNeedsAllClues()
    {
        var pages = Stages(Progress).instantiatedChapters;
        var tile = pages[0].hardcoreStageDisplays[0];

        // The time of 30 seconds is written as minutes, seconds and hundredths: 00:30:00.
        Assert.AreEqual("Level 1|00:30:00|4/8 Turns", string.Join("|", new[] { "levelNumberText", "timerText", "turnsText" }.Select(n => Get<Text>(tile, n).text)));

        // Chapter 2's first hardcore tile is locked for want of clues and shows the note. The
        // cleared chapter 1 tile opens its score report instead, whose play button loads build
        // index 35.
        pages[1].hardcoreStageDisplays[0].OnPointerClick(null);
        Assert.AreEqual(Note, Get<Text>(SimpleNotificationMenu.instance, "messageText").text);
        tile.OnPointerClick(null);
        Press(HardcoreScoreReportMenu.instance, "playButton");
        Assert.AreEqual(35, SceneManager.GetActiveScene().buildIndex);
    }

    [TestCase(1)]
    [TestCase(0)]
    public void StageReportMenu_ShowsLinesAndSkulls_AndPlaysOnlyWithLives(int lives)
    {
        Scene(i => i.life = lives);
        var stage = Resolve<AllStages>().chapters[1].stages[2];
        StageReportMenu.Show(stage, new StageScoreData { levelIndex = stage.buildIndex, score = 2, clueFound = true }, 2);
        var menu = StageReportMenu.instance;

        // The score data has a clue found but is neither finished nor all enemies dead, so only
        // the clue line shows, with two skulls for score 2.
        Assert.AreEqual(new[] { true, false, false }, new[] { "clueFoundLineGo", "levelFinishLineGo", "allEnemiesDeadLineGo" }.Select(n => Shown(menu, n)));
        Assert.AreEqual(2, Skulls(menu));

        Press(menu, "playButton");

        // With no lives the play is refused: scene 2 stays active and the life-over menu appears.
        Assert.AreEqual(lives > 0 ? stage.buildIndex : 2, SceneManager.GetActiveScene().buildIndex);
        Assert.AreEqual(lives == 0, (bool) YourLifeIsOverMainMenu.instance);
    }

    [Test]
    public void SettingsMenu_SavesTheVolumeSwitch_ShowsTheBuildInfo_AndOpensTheLinks()
    {
        Scene(null, "MainMenu");
        Press(MainMenu.instance, "settingsButton");
        Host.Step();
        var menu = SettingsMenu.instance;

        Assert.AreEqual("v1.0 - November 2019", Get<Text>(menu, "buildInfoText").text);

        // Setting Slider.value raises its change event. That event is expected to store 0 under
        // the volume key and mute the listener at once.
        Get<Slider>(menu, "soundOnOffSlider").value = 0;
        Assert.AreEqual(0, PlayerPrefs.GetInt("game volume", 1));
        Assert.AreEqual(0, AudioListener.volume);

        // The opened links are expected as OpenURL lines on the console, so the output is captured
        // around the two presses and restored before asserting.
        var opened = new StringWriter();
        var console = Console.Out;
        Console.SetOut(opened);
        Press(menu, "helpSupportButton");
        Press(menu, "privacyTermsButton");
        Console.SetOut(console);
        StringAssert.Contains("OpenURL: https://example.com/support", opened.ToString());
        StringAssert.Contains("OpenURL: https://example.com/privacy", opened.ToString());

        // A drag while the credits scroll by themselves ends the auto-scroll.
        var credits = Get<ScrollRect>(menu, "creditsScrollRect");
        // Three seconds lets the auto-scroll begin. After the drag, sixty idle seconds must leave
        // the position at 0.5 within 1e-4.
        Host.RunSeconds(3);
        credits.GetComponent<IBeginDragHandler>().OnBeginDrag(null);
        credits.verticalNormalizedPosition = 0.5f;
        Host.RunSeconds(60);
        Assert.AreEqual(0.5f, credits.verticalNormalizedPosition, 1e-4);
    }

    [Test]
    public void LanguagesMenu_MakesALanguageCurrent()
    {
        Scene(null, "MainMenu");
        Press(MainMenu.instance, "settingsButton");
        Press(SettingsMenu.instance, "languagesButton");
        Host.Step();

        // The second language in the list is expected to be the one whose stage text is asserted
        // on the main menu. This shows the change applies to menus already open.
        Get<Transform>(LanguagesMenu.instance, "languagesContainer").GetComponentsInChildren<Button>()[1].Press();

        Assert.AreEqual("Capítulo 1 / Fase 1", MainMenu.instance.currentStageText.text);
    }

    [Test]
    public void PremiumPackBannerMenu_OpensTheStore()
    {
        Scene(null);
        // Pressing the banner's only button closes the banner and opens the store.
        PremiumPackBannerMenu.Show();

        Press(PremiumPackBannerMenu.instance, "button");

        Assert.IsFalse(PremiumPackBannerMenu.instance);
        Assert.IsTrue(StoreMenu.instance);
    }

    [Test]
    public void Ending_ShowsTheDialog_ThenLoadsTheMainMenu()
    {
        // Scene 69 is loaded first so the Ending prefab runs where it is expected to. The dialog
        // must appear within 11 seconds, and the main menu must follow within 60.
        SceneManager.LoadScene(69);
        Scene(null, "Ending");

        Assert.IsTrue(Host.RunUntil(() => DialogMenu.instance, 11));
        Assert.AreEqual(LocalizationService.GetString("Ending/1"), Get<Text>(DialogMenu.instance, "dialogText").text);
        Assert.IsTrue(Host.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 2, 60));
    }

    [Test]
    public void MainMenuScene_EnablesLoadingOnlyWithALevelChosenAndLivesLeft()
    {
        // One life is enough, so the load button depends only on a level being chosen.
        Scene(i => i.life = 1, "MainMenuScene");
        var scene = Object.FindObjectOfType<MainMenuScene>();
        var load = Get<Button>(scene, "loadSceneButton");
        Host.Step();
        Assert.IsFalse(load.interactable);

        Press(scene, "scene 5");
        Host.Step();
        Assert.IsTrue(load.interactable);

        // No frame is stepped after the lives run out, so the button must follow the inventory at
        // once.
        Resolve<Inventory>().life = 0;
        Assert.IsFalse(load.interactable);
    }

    [Test]
    public void MainMenuScene_ShowsOneBackgroundAtATime()
    {
        Scene(null, "MainMenuScene");
        var backgrounds = Object.FindObjectOfType<MainMenuScene>().GetComponentsInChildren<Image>().Where(i => i.name.StartsWith("background")).ToArray();
        // Of the three backgrounds only the first starts opaque.
        Assert.AreEqual(new[] { 1f, 0, 0 }, backgrounds.Select(b => b.color.a));

        // After 10.5 seconds the backgrounds have changed, yet exactly one is still fully opaque
        // and the other two fully clear.
        Host.RunSeconds(10.5f);

        Assert.AreEqual(1, backgrounds.Count(b => b.color.a == 1));
        Assert.AreEqual(2, backgrounds.Count(b => b.color.a == 0));
    }

    [Test]
    public void BloodCanvas_FadesItsImagesInTurn()
    {
        var images = Object.Instantiate(Resources.Load<GameObject>("Prefabs/BloodCanvas")).GetComponent<BloodCanvas>().images;

        // At 0.9 seconds the first image is brightest. Each further second the brightest moves to
        // the next image and wraps from the third back to the first.
        Host.RunSeconds(0.9f);
        foreach (var brightest in new[] { 0, 1, 2, 0 })
        {
            var alphas = images.Select(i => i.color.a).ToList();
            Assert.AreEqual(brightest, alphas.IndexOf(alphas.Max()));
            Host.RunSeconds(1);
        }
    }
}
