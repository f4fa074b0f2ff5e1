using System;
using System.Collections;
using System.IO;
using System.Linq;
using Entities.Human;
using HardcoreMode.Internal;
using Interactables;
using Menus.InGame;
using NUnit.Framework;
using Services;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;
using Zenject;
using Object = UnityEngine.Object;

/// <summary>
/// One hardcore level joined as the example joins it: a corridor of tiles along z with the player at 0 and the
/// exit at its end, HardcoreContext installed by a SceneContext, the player moved by mouse drags over the tiles.
/// </summary>
public class HardcoreLevelTests
{
    Camera camera;
    Player player;
    HardcoreGameManager manager;
    DiContainer container;
    Inventory inventory;

    [SetUp]
    public void NewLevelScene()
    {
        // Each test starts from a fresh save, since money and the saved stage data are checked
        // against it.
        PlayerPrefs.DeleteKey("inventory");
        // Level builds the level's objects into this scene.
        SceneManager.LoadScene(SceneBuildIndexUtil.FIRST_HARDCORE_INDEX);
    }

    static Vector3 At(int z) => new Vector3(0, 0, z);

    static HumanMelee Guard(int z, float yaw, params Loop[] loops)
    {
        // Tests call this before Level, so the guard already exists when the SceneContext is
        // activated.
        var guard = Object.Instantiate(Resources.Load<HumanMelee>("Prefabs/HumanMelee"), At(z), Quaternion.Euler(0, yaw, 0));
        guard.brainLoop = new HumanBrain(loops);
        return guard;
    }

    void Level(int length, int lives = 3, int maxTurns = 8)
    {
        camera = new GameObject("Camera", typeof(Camera), typeof(CameraController)) { tag = "MainCamera" }.GetComponent<Camera>();
        camera.orthographic = true;
        // The camera looks straight down from 10 units up over z = 3. With Unity's default
        // orthographic size of 5, the view spans z = -2 to 8, enough for a six-tile corridor.
        camera.transform.SetPositionAndRotation(new Vector3(0, 10, 3), Quaternion.Euler(90, 0, 0));
        for (var z = 0; z < length; z++)
            Object.Instantiate(Resources.Load<Tile>("Prefabs/Tile"), At(z), Quaternion.identity);
        player = Object.Instantiate(Resources.Load<Player>("Prefabs/Player"), At(0), Quaternion.identity);
        // The exit sits on the last tile, at z = length - 1.
        Object.Instantiate(Resources.Load<EndStageTrigger>("Prefabs/EndStageTrigger"), At(length - 1), Quaternion.identity);
        Object.Instantiate(Resources.Load<HardcoreGameUI>("Prefabs/HardcoreGameUI"));
        Object.Instantiate(Resources.Load<InGameUI>("Prefabs/InGameUI"));
        manager = new GameObject("Level", typeof(MenuManager)).AddComponent<HardcoreGameManager>();
        // This is a copy of the challenge asset, so setting maxTurns leaves the asset itself
        // unchanged.
        manager.challengeData = Object.Instantiate(Resources.Load<HardcoreChallengeData>("HardcoreChallenge 1-1"));
        manager.challengeData.maxTurns = maxTurns;

        var go = new GameObject("SceneContext");
        // The object stays inactive until the installer is added, since the SceneContext installs
        // on Awake.
        go.SetActive(false);
        var context = go.AddComponent<SceneContext>();
        context.ScriptableObjectInstallers.Add(Resources.Load<HardcoreContext>("HardcoreContext"));
        go.SetActive(true);
        container = context.Container;
        inventory = container.Resolve<Inventory>();
        // Lives can only be set after the Inventory is resolved from the new container.
        inventory.life = lives;
    }

    /// <summary>
    /// Press, drag over the path's tiles and release, then wait until the walk and the enemies' turn are over.
    /// </summary>
    IEnumerator Walk(params int[] path)
    {
        foreach (var z in path)
        {
            Input.SetMouse(camera.WorldToScreenPoint(At(z)), true);
            yield return null;
        }
        // The button is released where the last press was.
        Input.SetMouse(Input.mousePosition, false);
        yield return null;
        // The walk is over when no waypoint is left. The enemies' turn is over once it can no
        // longer be skipped.
        while (player.waypointList.Count > 0 || manager.CanSkipTurn())
            yield return null;
    }

    [UnityTest]
    public IEnumerator CompletedWithinLimits_PaysTheBonusesOnce_SavesTheMergedScore()
    {
        Level(3);
        yield return Walk(0, 1, 2);
        Assert.IsTrue(manager.isStageCompleted);
        // Both bonuses are paid, for 25.
        Assert.AreEqual(25, inventory.money);

        // A second run of the same stage takes two turns. Money stays 25, so the bonuses are not
        // paid twice, and the saved record keeps the first run's single move.
        SceneManager.LoadScene(SceneBuildIndexUtil.FIRST_HARDCORE_INDEX);
        yield return null;
        Level(3);
        yield return Walk(0, 1);
        yield return Walk(1, 2);

        Assert.IsTrue(manager.isStageCompleted);
        Assert.AreEqual(25, inventory.money);
        var saved = Inventory.Load().hardcoreStageData.Single();
        Assert.AreEqual(1, saved.movesCounter);
        Assert.IsTrue(saved.gotMoveCounterBonus && saved.gotTimeBonus);
    }

    [UnityTest]
    public IEnumerator OutOfMoves_EndsTheLevel([Values(1, 0)] int lives)
    {
        // Only one turn is allowed on a four-tile corridor, so after it the exit at z = 3 is out
        // of reach.
        Level(4, lives, maxTurns: 1);
        yield return Walk(0, 1);
        Assert.IsTrue(player.isDead);

        // The menu opens after about two seconds.
        yield return new WaitForSeconds(2.1f);
        Assert.AreEqual(lives > 0, (bool)HardcoreOutOfMovesMenu.instance);
        Assert.AreEqual(lives == 0, (bool)YourLifeIsOverMenu.instance);
        // Running out of moves costs no life. Which menu shows depends on the lives left.
        Assert.AreEqual(lives, inventory.life);
    }

    [UnityTest]
    public IEnumerator PlayersDeath_CostsALife()
    {
        // The guard faces -Z at z = 2, so stepping to z = 1 walks in front of it.
        Guard(2, 180);
        Level(4, lives: 2);
        yield return Walk(0, 1);
        Assert.IsTrue(player.isDead);
        Assert.AreEqual(1, inventory.life);

        yield return new WaitForSeconds(2.1f);
        Assert.IsTrue(GameoverMenu.instance);
    }

    [UnityTest]
    public IEnumerator Undo_AfterAGuardsTurn_PutsTheGuardBack()
    {
        // The guard faces +Z at z = 3 and walks to z = 4 in the enemies' turn. Undo puts both it
        // and the player back.
        var guard = Guard(3, 0, Loop.Walk());
        Level(6);
        yield return Walk(0, 1);
        Assert.AreEqual(4, guard.transform.position.z, .01f);

        Object.FindObjectOfType<InGameUI>().undoButton.onClick.Invoke();
        Assert.AreEqual(3, guard.transform.position.z, .01f);
        Assert.AreEqual(0, player.position.z, .01f);
    }

    [UnityTest]
    public IEnumerator CompletedMenu_ShowsTheScore_ItsButtonsQuitRestartAndContinue()
    {
        Level(3, lives: 1);
        yield return Walk(0, 1, 2);
        yield return null;
        var menu = HardcoreLevelCompletedMenu.instance;
        // One turn used of the default eight.
        StringAssert.Contains("01/08", menu.turnsText.text);
        Assert.IsTrue(menu.turnsLineGO.activeSelf && menu.timerLineGO.activeSelf);
        var quit = container.Resolve<QuitToMainMenuService>();

        menu.restartButton.onClick.Invoke();
        yield return null;
        // Restart reloads the scene, which destroys the manager.
        Assert.IsFalse(manager);
        Assert.AreEqual(SceneBuildIndexUtil.FIRST_HARDCORE_INDEX, SceneManager.GetActiveScene().buildIndex);

        menu.homeButton.onClick.Invoke();
        yield return null;
        Assert.AreEqual(QuitReason.Quit, quit.lastQuitReason);
        Assert.AreEqual(QuitToMainMenuService.MAIN_MENU_BUILD_INDEX, SceneManager.GetActiveScene().buildIndex);

        menu.continueButton.onClick.Invoke();
        Assert.AreEqual(QuitReason.Continue, quit.lastQuitReason);
    }

    [UnityTest]
    public IEnumerator CompletedMenu_ItsOpeningPlaysEachSoundThroughItsSource()
    {
        Level(3);
        var log = "";
        Action<LogType, string> onLog = (type, text) => log += text;
        Debug.onLog += onLog;
        yield return Walk(0, 1, 2);
        yield return null;
        var source = (AudioSource)typeof(HardcoreLevelCompletedMenu).GetField("source", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(HardcoreLevelCompletedMenu.instance);

        foreach (var sound in new[] { "open", "turns", "time" })
        {
            // Each sound is checked in the middle of its half-second slot: 0.25, 0.75 and 1.25 s
            // after the menu opens.
            yield return new WaitForSeconds(0.25f);
            Assert.IsTrue(source.isPlaying, sound);
            yield return new WaitForSeconds(0.25f);
        }
        Debug.onLog -= onLog;
        // The log gathered while the menu opened must not hold this message.
        StringAssert.DoesNotContain("não foi encontrado", log);
    }
}
