/*
 * Runs one hardcore level by stepping frames itself. It loads the first hardcore scene, builds the
 * level's objects and Zenject context, then feeds each path of a fixed plan as mouse drags,
 * stepping frames through Host until the turn ends. A listener on TurnChangedSignal sets a local
 * flag that each wait polls, so a turn ends on the game's own signal, on the player's death or on
 * stage completion. BuildLevel stores the camera, player, guard, manager and HUD in static fields
 * so that Main, Drag and the printouts can read them. Once the plan is done, it reports either the
 * completion menu's lines and money or the loss and the lives left.
 */
using System;
using Entities.Human;
using HardcoreMode.Internal;
using Interactables;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using Object = UnityEngine.Object;

/// <summary>
/// Unity's part for one hardcore level: the scene built from the game's prefabs and installers, the player's
/// drags over the tiles fed as mouse input, frames stepped, each turn and the outcome printed.
/// </summary>
static class Program
{
    /// <summary>
    /// Tiles sit at z = 0 to 6, so the exit trigger is on tile 6 and the guard on tile 3, the
    /// middle.
    /// </summary>
    const int Length = 7;
    /// <summary>
    /// One array per turn, holding tile indices in drag order; the first entry is where the press
    /// starts. Turn 3 drags from 0 onto the guard's tile 3, and turn 4 drags from 3 to the exit at
    /// 6.
    /// </summary>
    static readonly int[][] plan = { new[] { 0, 1 }, new[] { 1, 0 }, new[] { 0, 1, 2, 3 }, new[] { 3, 4, 5, 6 } };

    static Camera camera;
    static Player player;
    static HumanMelee guard;
    static HardcoreGameManager manager;
    static HardcoreGameUI hud;

    static void Main()
    {
        SceneManager.LoadScene(SceneBuildIndexUtil.FIRST_HARDCORE_INDEX);
        var container = BuildLevel();
        var turnEnded = false;
        // The lambda captures the local flag, so the RunUntil condition below sees each signal as
        // soon as it is raised.
        container.Resolve<TurnChangedSignal>().Listen(() => turnEnded = true);

        Console.WriteLine($"Hardcore level 1-1: a corridor of {Length} tiles, the exit at tile {Length - 1}, a guard at tile 3 turning left and right; " +
            $"{manager.challengeData.maxTurns} turns, {manager.challengeData.maxTimeInSeconds} s.");
        var turn = 0;
        foreach (var path in plan)
        {
            Host.RunSeconds(1);
            // The flag is reset after the pause, so a signal raised during the pause does not end
            // this turn's wait at once.
            turnEnded = false;
            Drag(path);
            // Waits for the first of three outcomes; 30 is RunUntil's limit, in RunUntil's own
            // unit.
            Host.RunUntil(() => turnEnded || player.isDead || manager.isStageCompleted, 30);
            Console.WriteLine($"Turn {++turn}: player walks {string.Join(" > ", path)} | guard {(guard.isDead ? "dead" : "faces " + Facing(guard.transform.forward))} | " +
                $"HUD: {hud.moveCounterText.text}, {hud.timerText.text} left");
            // Stopping here keeps the remaining paths from being dragged after death or
            // completion.
            if (player.isDead || manager.isStageCompleted)
                break;
        }

        // This is longer than the 1.5-second Open state that MenuAssets gives
        // HardcoreLevelCompletedMenu's animator.
        Host.RunSeconds(2.5f);
        var inventory = container.Resolve<Inventory>();
        var menu = HardcoreLevelCompletedMenu.instance;
        // The menu is a Unity object, so its bool test is false when it is null or destroyed.
        if (manager.isStageCompleted && menu)
        {
            // Each bonus is reported only when its line's GameObject is active.
            Console.WriteLine($"Level completed: {menu.turnsText.text} {(menu.turnsLineGO.activeSelf ? "(move bonus)" : "")}, " +
                $"{menu.timerText.text} {(menu.timerLineGO.activeSelf ? "(time bonus)" : "")}; money {inventory.money}");
            // Invoking onClick runs the Continue button's listeners the same way a click would.
            menu.continueButton.onClick.Invoke();
            Console.WriteLine($"Continue: back to the main menu (scene {SceneManager.GetActiveScene().buildIndex})");
        }
        else
        {
            // This branch also covers a plan that ends without completion or death, which is
            // printed as running out of moves.
            Console.WriteLine($"The player {(player.isDead ? "died" : "ran out of moves")}; lives left {inventory.life}");
        }
    }

    /// <summary>
    /// The scene: camera, corridor, player, guard, exit, HUDs and the level object, then the SceneContext that
    /// installs HardcoreContext and injects them.
    /// </summary>
    static DiContainer BuildLevel()
    {
        camera = new GameObject("Main Camera", typeof(Camera), typeof(CameraController)) { tag = "MainCamera" }.GetComponent<Camera>();
        camera.orthographic = true;
        // Ten units up, and at z = 3 over the middle of tiles 0 to 6; the 90° pitch on x makes the
        // camera look straight down.
        camera.transform.position = new Vector3(0, 10, 3);
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);

        for (var z = 0; z < Length; z++)
            Object.Instantiate(Resources.Load<Tile>("Prefabs/Tile"), Tile(z), Quaternion.identity);
        player = Object.Instantiate(Resources.Load<Player>("Prefabs/Player"), Tile(0), Quaternion.identity);
        guard = Object.Instantiate(Resources.Load<HumanMelee>("Prefabs/HumanMelee"), Tile(3), Quaternion.identity);
        // The guard's loop turns it left and then right.
        guard.brainLoop = new HumanBrain(new[] { Loop.Rotate(Loop.RotateDirection.Left), Loop.Rotate(Loop.RotateDirection.Right) });
        Object.Instantiate(Resources.Load<EndStageTrigger>("Prefabs/EndStageTrigger"), Tile(Length - 1), Quaternion.identity);
        hud = Object.Instantiate(Resources.Load<HardcoreGameUI>("Prefabs/HardcoreGameUI"));
        Object.Instantiate(Resources.Load<InGameUI>("Prefabs/InGameUI"));

        var level = new GameObject("Level", typeof(MenuManager));
        manager = level.AddComponent<HardcoreGameManager>();
        // HardcoreAssets gives "HardcoreChallenge 1-1" a limit of 8 turns and 60 seconds.
        manager.challengeData = Resources.Load<HardcoreChallengeData>("HardcoreChallenge 1-1");

        var go = new GameObject("SceneContext");
        // The object is inactive while the installer is added, so SceneContext's Awake cannot run
        // before the installer is in its list. Activating it then installs HardcoreContext and
        // injects the scene.
        go.SetActive(false);
        var context = go.AddComponent<SceneContext>();
        context.ScriptableObjectInstallers.Add(Resources.Load<HardcoreContext>("HardcoreContext"));
        go.SetActive(true);
        return context.Container;
    }

    /// <summary>
    /// Maps a tile index to its ground point on the z axis; x and y stay 0.
    /// </summary>
    static Vector3 Tile(int z) => new Vector3(0, 0, z);

    /// <summary>
    /// Press on the first tile, drag over the others, release: one frame each, as a finger would.
    /// </summary>
    static void Drag(int[] path)
    {
        foreach (var z in path)
        {
            // Each tile is projected to screen space through the camera, and the button is held
            // for one frame per tile.
            Input.SetMouse(camera.WorldToScreenPoint(Tile(z)), true);
            Host.Step();
        }
        // Releases at the last pressed position and steps one more frame so the release is read.
        Input.SetMouse(Input.mousePosition, false);
        Host.Step();
    }

    /// <summary>
    /// Uses 0.5 thresholds: (0,0,1) is north and (1,0,0) is east. Anything that is not north, south
    /// or east, such as (-1,0,0), is reported as west.
    /// </summary>
    static string Facing(Vector3 forward) => forward.z > .5f ? "north" : forward.z < -.5f ? "south" : forward.x > .5f ? "east" : "west";
}
