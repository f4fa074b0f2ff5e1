/*
 * Spawns guard prefabs through the Zenject container, each on a hand-built row of tiles with a
 * HumanBrain made from the given loops, and calls their turn, damage, stun, skip and undo methods
 * directly, without a GameTurnManager. Each test yields one frame after spawning and before
 * acting. Turns are awaited by yielding the ProcessTurn observable as a yield instruction. To make
 * a guard react to the player, a test sets the player's position and fires EntityMoveSignal from
 * the container.
 */
using System.Collections;
using System.Linq;
using Entities.Human;
using Entities.Human.SkipTurn;
using NUnit.Framework;
using UniRx;
using UnityEngine;
using UnityEngine.TestTools;
using Is = NUnit.Framework.Is;

/// <summary>
/// What the guards' integration tests leave out: the helmet, the stun, skipped turns and undo.
/// Each guard stands at the start of its own row of six tiles along positive Z.
/// </summary>
public class GuardTests : EntityIntegrationTest_Base
{
    /// <summary>
    /// Lays six tiles at x = position.x, z = 0 to 5, starting from z = 0 whatever position.z is, so
    /// every guard here starts at the row's first tile. The prefab is the single asset of type T;
    /// Single throws when there are none or several. It is instantiated through the container with
    /// an identity rotation, so it faces +Z, and its brain is replaced by one made from the loops;
    /// with no loops that brain gets an empty array. Example: Vector3.right * 3 gives tiles (3,0,0)
    /// to (3,0,5).
    /// </summary>
    private T Spawn<T>(Vector3 position, params Loop[] loops) where T : Human_V2
    {
        for (var z = 0; z < 6; z++)
        {
            CreateTile(new Vector3(position.x, 0, z));
        }
        var guard = Container.InstantiatePrefab(IntegrationTestUtil.FindAssets<T>().Single(), position, Quaternion.identity, null).GetComponent<T>();
        guard.brainLoop = new HumanBrain(loops);
        return guard;
    }

    [UnityTest]
    public IEnumerator RangedGuard_FirstShotDropsHelmet_SecondKills_AKnifeKillIsReported()
    {
        // The second guard has its own row three tiles away on X and is used only for the knife
        // death.
        var guard = Spawn<HumanRanged>(Vector3.zero);
        var knifed = Spawn<HumanRanged>(Vector3.right * 3);
        // Nullable, so the assertion tells "OnDie never fired" apart from any DeathType.
        DeathType? death = null;
        knifed.OnDie += type => death = type;
        yield return null;

        // The assertion follows with no yield, so OnDie must be raised synchronously inside
        // DieByKnife.
        knifed.DieByKnife();
        Assert.AreEqual(DeathType.Knife, death);

        // GetShot takes effect at once, with no frame between the shot and isDead being checked.
        guard.GetShot();
        Assert.IsFalse(guard.isDead, "after the first shot");

        guard.GetShot();
        Assert.IsTrue(guard.isDead, "after the second shot");
    }

    [UnityTest]
    public IEnumerator StunnedGuard_SpendsThreeTurnsDoingNothing()
    {
        var guard = Spawn<HumanMelee>(Vector3.zero, Loop.Walk());
        yield return null;

        guard.Stun();
        // Each pass checks the stun before the turn and that the guard is still on (0,0,0) after
        // it, so all three stunned turns leave it in place.
        for (var i = 0; i < 3; i++)
        {
            Assert.IsTrue(guard.isStunned, $"stunned before turn {i + 1}");
            yield return guard.ProcessTurn().ToYieldInstruction();
            Assert.AreSame(Tile.GetTileAtPoint(Vector3.zero), guard.GetTile(), $"tile after turn {i + 1}");
        }

        // After three turns the stun is gone, and the Walk loop moves the guard one tile forward,
        // to (0,0,1).
        Assert.IsFalse(guard.isStunned);
        yield return guard.ProcessTurn().ToYieldInstruction();
        Assert.AreSame(Tile.GetTileAtPoint(Vector3.forward), guard.GetTile(), "walks on the fourth turn");
    }

    [UnityTest]
    public IEnumerator MeleeGuard_SkipTurnAnimation_EndsWhereProcessTurnEnds()
    {
        var played = Spawn<HumanMelee>(Vector3.zero, Loop.Walk());
        var skipped = Spawn<HumanMelee>(Vector3.right * 3, Loop.Walk());
        yield return null;

        // The played guard's whole turn is awaited, so its final position is the reference for the
        // skipped one.
        yield return played.ProcessTurn().ToYieldInstruction();
        // The skip comes while the turn has begun, as GameTurnManager skips it.
        skipped.ProcessTurn().Subscribe().Dispose();
        // The subscription is disposed straight after it starts the turn, so the guard is never
        // allowed to finish it. SkipTurnAnimation returning true means there was a running turn to
        // cut short.
        Assert.IsTrue(skipped.SkipTurnAnimation());

        // The rows are three apart on X, so the skipped guard must land on the played guard's tile
        // shifted by 3. If played is on (0,0,1), skipped must be on (3,0,1).
        Assert.AreSame(Tile.GetTileAtPoint(played.position + Vector3.right * 3), skipped.GetTile());
    }

    [UnityTest]
    public IEnumerator MeleeGuard_UndoLastTurn_RestoresAlertAndPosition()
    {
        var guard = Spawn<HumanMelee>(Vector3.zero, Loop.Walk());
        // Counts attack events, so the test can show that seeing the player and attacking it are
        // separate outcomes.
        var attacks = 0;
        guard.OnAttackPlayerAsObservable().Subscribe(_ => attacks++);
        yield return null;
        // Saved before the turn, so UndoLastTurn goes back to tile (0,0,0) with no alert.
        guard.SaveTurnData();

        yield return guard.ProcessTurn().ToYieldInstruction();
        // After its turn the guard is on (0,0,1), and the player at (0,0,5) is four tiles ahead on
        // the same row. The signal makes the guard notice without attacking.
        player.position = Vector3.forward * 5;
        Container.Resolve<EntityMoveSignal>().Fire(player);
        Assert.IsTrue(guard.inAlert, "alerted by the player ahead");
        Assert.AreEqual(0, attacks, "seen, not attacked");
        Assert.AreSame(Tile.GetTileAtPoint(Vector3.forward), guard.GetTile());

        // One call must undo both the move and the alert.
        guard.UndoLastTurn();

        Assert.IsFalse(guard.inAlert, "alert after undo");
        Assert.AreSame(Tile.GetTileAtPoint(Vector3.zero), guard.GetTile(), "tile after undo");

        // The player now stands on (0,0,1), next to the guard back on (0,0,0). The single attack
        // shows that the restored guard still reacts to the signal.
        player.position = Vector3.forward;
        Container.Resolve<EntityMoveSignal>().Fire(player);
        Assert.AreEqual(1, attacks, "attacked beside it");
    }

    [UnityTest]
    public IEnumerator MeleeGuard_SkipTurn_StopsBeforeAHole_AndKillsThePlayerFoundMidway()
    {
        var guard = Spawn<HumanMelee>(Vector3.zero, Loop.Walk());
        // Beside the guard's row: a plain tile at (1,0,0), a breakable tile at (2,0,0) with
        // breakSteps 2, and no tile at (3,0,0).
        CreateTile(Vector3.right);
        CreateBreakableTile(Vector3.right * 2).breakSteps = 2;
        yield return null;

        // Heading right while facing forward, it stops on the tile before the hole.
        var data = new SkipTurnData();
        // The ref data receives where the walk stops, and true means it is cut short. The asserted
        // stop is (1,0,0), so the guard never steps onto the breakable tile.
        Assert.IsTrue(guard.skipTurn.WillBeInteruptedOnTheWay(Vector3.zero, Vector3.right * 3, ref data));
        Assert.That(data.position, Is.EqualTo(Vector3.right).Using(Comparer.vector3), "stop before the hole");

        // The signal is fired with the player at (0,0,4), on the guard's row. The player is moved
        // afterwards without firing it again.
        player.position = Vector3.forward * 4;
        Container.Resolve<EntityMoveSignal>().Fire(player);
        // DestroyImmediate removes the plain tile at (0,0,3) at once, before a breakable tile is
        // created on the same point.
        Object.DestroyImmediate(Tile.GetTileAtPoint(Vector3.forward * 3).gameObject);
        CreateBreakableTile(Vector3.forward * 3).breakSteps = 2;
        CreateTile(new Vector3(1, 0, 2));
        // The player now stands on the new tile at (1,0,2), beside the guard's row.
        player.position = new Vector3(1, 0, 2);

        // Found beside the path before the hole, which is never reached.
        data = guard.skipTurn.CalculateNextTurn();
        // The guard stops on (0,0,2), the tile before the breakable one at (0,0,3), and kills the
        // player standing next to that stop.
        Assert.IsTrue(data.shouldKillPlayer, "kills the player found midway");
        Assert.That(data.position, Is.EqualTo(Vector3.forward * 2).Using(Comparer.vector3));
    }
}
