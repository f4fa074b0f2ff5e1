/*
 * Runs three kinds of integration test. The first builds a GameTurnManager by hand over the
 * player, a zombie as the only rewindable, and an enemy list, then injects and initializes it. The
 * second starts a SceneContext from the HardcoreContext installer asset and resolves counters from
 * it. The third assembles a level scene by hand and starts a SceneContext with a TutorialContext
 * installer. Turn tests start the enemies' turn by firing PlayerEndTurnSignal and watch
 * TurnChangedSignal for its end. Both context tests add the SceneContext to an inactive object and
 * activate it after the installers are added, because Unity delays Awake until the object becomes
 * active.
 */
using System;
using System.Collections;
using System.Linq;
using Entities.Human;
using Extensions;
using HardcoreMode.Internal;
using Interactables;
using NUnit.Framework;
using Project.HardcoreMode;
using Tutorial;
using UniRx;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;

/// <summary>
/// The enemies' turn after the player's: a zombie walking one tile on a row of three.
/// </summary>
public class GameTurnManagerTests : EntityIntegrationTest_Base
{
    /// <summary>
    /// Three tiles at z = 0, 1 and 2, filled in by BeginEnemiesTurn. The zombie starts on index 0.
    /// </summary>
    Tile[] tiles;
    Zombie zombie;
    GameTurnManager turnManager;
    /// <summary>
    /// Set by the TurnChangedSignal subscription; tests poll it once per frame until the enemies'
    /// turn ends.
    /// </summary>
    bool turnChanged;

    /// <summary>
    /// Builds the board, yields one frame, then creates the manager. Prepend puts the zombie first,
    /// so any enemies passed in act after it. Only the zombie is rewindable, so undo covers only
    /// the zombie. The method returns as soon as PlayerEndTurnSignal fires, without waiting for the
    /// enemies' turn.
    /// </summary>
    IEnumerator BeginEnemiesTurn(params IEnemy[] after)
    {
        tiles = Enumerable.Range(0, 3).Select(i => CreateTile(Vector3.forward * i)).ToArray();
        // The zombie's brain is one walk of a single tile, so after one turn it should stand on
        // tiles[1].
        zombie = Container.InstantiatePrefab(IntegrationTestUtil.GetZombie(), Vector3.zero, Quaternion.identity, null).GetComponent<Zombie>();
        zombie.brainLoop = ZombieLoop.Create(ZombieAction.Walk(1));
        yield return null;

        turnManager = new GameTurnManager(player, new ITurnRewindable[] { zombie }, after.Prepend(zombie).ToArray());
        Container.Inject(turnManager);
        turnManager.Initialize();
        // Subscribed before the end-turn signal fires, so a turn change raised during that call is
        // not missed.
        Container.Resolve<TurnChangedSignal>().AsObservable.Subscribe(_ => turnChanged = true);

        // Saved before the player's turn ends, so UndoLastTurn in a later test has a snapshot with
        // the zombie on tiles[0].
        turnManager.SaveTurn();
        Container.Resolve<PlayerEndTurnSignal>().Fire();
    }

    [UnityTest]
    public IEnumerator PlayerEndsTurn_EnemiesAct_ThenTurnChanges()
    {
        yield return BeginEnemiesTurn();

        // Just after the signal the enemies' turn is still running and can be skipped. turnChanged
        // is still false, so the turn does not finish within the Fire call.
        Assert.IsTrue(turnManager.CanSkipTurn());
        Assert.IsFalse(turnChanged);
        while (!turnChanged) yield return null;

        // Once the turn has changed, the zombie has moved one tile and there is nothing left to
        // skip.
        Assert.AreSame(tiles[1], zombie.GetTile());
        Assert.IsFalse(turnManager.CanSkipTurn());
    }

    [UnityTest]
    public IEnumerator UndoLastTurn_PutsTheEnemyBack()
    {
        yield return BeginEnemiesTurn();
        while (!turnChanged) yield return null;

        // Puts the zombie back to the state SaveTurn captured, which is tiles[0].
        turnManager.UndoLastTurn();

        Assert.AreSame(tiles[0], zombie.GetTile());
    }

    [UnityTest]
    public IEnumerator SkipEnemiesTurn_EndsTheTurnAtOnce()
    {
        // The guard stands on its own tile at (3,0,0), away from the zombie's row, and is passed
        // in as an enemy acting after the zombie.
        var tile = CreateTile(Vector3.right * 3);
        var guard = Container.InstantiatePrefab(IntegrationTestUtil.GetHumanMeleePrefab(), tile.position, Quaternion.identity, null).GetComponent<HumanMelee>();
        guard.brainLoop = new HumanBrain(new[] { Loop.Walk() });
        guard.Stun();
        yield return BeginEnemiesTurn(guard);

        // Returns true and ends the turn within the call: turnChanged is already set, with no
        // frame yielded. The zombie's move is still completed, to tiles[1].
        Assert.IsTrue(turnManager.SkipEnemiesTurn());

        Assert.IsTrue(turnChanged);
        Assert.AreSame(tiles[1], zombie.GetTile());
        Assert.AreSame(tile, guard.GetTile(), "a stunned guard still to act stays");
    }

    [UnityTest]
    public IEnumerator APathCrossingAGuardsSight_ShowsItsAlertMark()
    {
        // The path is (0,0,0) then (1,0,0). The guard stands on (1,0,1), turned 180 degrees about
        // Y, so it faces -Z, towards (1,0,0).
        var path = new[] { CreateTile(Vector3.zero), CreateTile(Vector3.right) };
        var guard = Container.InstantiatePrefab(IntegrationTestUtil.GetHumanMeleePrefab(), new Vector3(1, 0, 1), Quaternion.Euler(0, 180, 0), null).GetComponent<HumanMelee>();
        player.position = Vector3.zero;
        yield return null;
        // There are no rewindables, and the guard is the only enemy.
        turnManager = new GameTurnManager(player, new ITurnRewindable[0], new IEnemy[] { guard });
        Container.Inject(turnManager);
        turnManager.Initialize();

        Player_AddWaypoint(path[0]);
        Player_AddWaypoint(path[1]);

        // After the two waypoints, the first child of the guard's EnemyIcons must be active.
        Assert.IsTrue(guard.GetComponentInChildren<EnemyIcons>().transform.GetChild(0).gameObject.activeSelf);
    }
}

/// <summary>
/// The hardcore level's counters, as HardcoreContext installs them in a scene.
/// </summary>
public class HardcoreCountersTests
{
    /// <summary>
    /// A fresh context is created for every test by CreateContext.
    /// </summary>
    SceneContext context;

    [SetUp]
    public void CreateContext()
    {
        var go = new GameObject("SceneContext");
        go.SetActive(false);
        context = go.AddComponent<SceneContext>();
        // Loaded from a Resources folder by the name HardcoreContext. Resources.Load gives null
        // when no such asset exists.
        context.ScriptableObjectInstallers.Add(Resources.Load<HardcoreContext>("HardcoreContext"));
        go.SetActive(true);
    }

    [UnityTest]
    public IEnumerator StopWatch_CountsDownOnTheClockWhileRunning()
    {
        var stopWatch = context.Container.Resolve<StopWatch>();
        // Ten seconds, changed after resolving and before Begin is called.
        stopWatch.initialTime = TimeSpan.FromSeconds(10);

        stopWatch.Begin();
        yield return new WaitForSeconds(3);
        // 10 - 3 = 7, within 0.1 s to allow for frame timing.
        Assert.AreEqual(7, stopWatch.time.TotalSeconds, 0.1);

        stopWatch.Stop();
        yield return new WaitForSeconds(2);
        // While stopped the time stays at 7, even though two seconds pass.
        Assert.AreEqual(7, stopWatch.time.TotalSeconds, 0.1);

        stopWatch.Continue();
        yield return new WaitForSeconds(10);
        // Running for ten more seconds would reach -3 s, yet exactly zero is expected, so the
        // count stops at zero.
        Assert.AreEqual(TimeSpan.Zero, stopWatch.time);
    }

    [UnityTest]
    public IEnumerator MovementCounter_CountsThePlayersTurns()
    {
        var counter = context.Container.Resolve<MovementCounter>();
        // Starts at -1, so the assertion proves a report arrived and does not just read a default.
        var reported = -1;
        counter.OnCountChangedAsObservable.Subscribe(count => reported = count);
        yield return null;

        // Two end-turn signals are fired with no frame between them, so the count must be updated
        // synchronously.
        context.Container.Resolve<PlayerEndTurnSignal>().Fire();
        context.Container.Resolve<PlayerEndTurnSignal>().Fire();

        // After two turns the counter holds 2, and the last reported value is also 2.
        Assert.AreEqual(2, counter.count);
        Assert.AreEqual(2, reported);
    }
}

public class TutorialContextTests
{
    [UnityTest]
    public IEnumerator TutorialContext_CompletingMarksTheTutorialDone()
    {
        // The camera is tagged MainCamera, and the other objects are instantiated, before the
        // context starts, so they already exist when its installer runs.
        new GameObject("Camera", typeof(Camera), typeof(CameraController)) { tag = "MainCamera" };
        UnityEngine.Object.Instantiate(IntegrationTestUtil.FindAssets<Player>().Single());
        UnityEngine.Object.Instantiate(IntegrationTestUtil.FindAssets<InGameUI>().Single());
        UnityEngine.Object.Instantiate(IntegrationTestUtil.FindAssets<EndStageTrigger>().Single(), Vector3.forward * 5, Quaternion.identity);
        // One object carries the level's managers, including GameManager and TutorialGameManager.
        new GameObject("Level", typeof(GameManager), typeof(MenuManager), typeof(TutorialController), typeof(TutorialGameManager));

        var go = new GameObject("SceneContext");
        go.SetActive(false);
        var installer = go.AddComponent<TutorialContext>();
        // iconsPrefab is a non-public instance field, so it is set by reflection. If the field
        // were renamed, GetField would return null and SetValue would throw.
        typeof(TutorialContext).GetField("iconsPrefab", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(installer, IntegrationTestUtil.FindAssets<EnemyIcons>().Single());
        var context = go.AddComponent<SceneContext>();
        // The TutorialContext goes into Installers, the list of MonoBehaviour installers, not into
        // ScriptableObjectInstallers as in the hardcore tests.
        context.Installers.Add(installer);
        go.SetActive(true);
        yield return null;

        // Calls StageCompleted on the resolved IGameManager and expects the tutorial flag on the
        // resolved Inventory to be set afterwards.
        context.Container.Resolve<IGameManager>().StageCompleted();

        Assert.IsTrue(context.Container.Resolve<Inventory>().tutorialGameMechanics, "completing marks the tutorial done");
    }
}
