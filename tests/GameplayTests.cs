using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Entities.Human;
using Interactables;
using NUnit.Framework;
using UniRx;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;

/// <summary>
/// The player starts at the origin, with three tiles at z = 0, 1 and 2. Each test walks or acts
/// along that row.
/// </summary>
public class GameplayTests : EntityIntegrationTest_Base
{
    Tile[] tiles;

    [SetUp]
    public void Init()
    {
        player.position = Vector3.zero;
        tiles = Enumerable.Range(0, 3).Select(i => CreateTile(Vector3.forward * i)).ToArray();
    }

    [UnityTest]
    public IEnumerator PressingAlongTheTiles_ThenReleasing_WalksThePath()
    {
        var camera = Camera.main;
        // The camera looks at the row from above and behind, so every tile projects onto the
        // screen under the mouse.
        camera.transform.position = new Vector3(0, 10, -5);
        camera.transform.LookAt(Vector3.forward);
        yield return null;

        foreach (var tile in tiles)
        {
            // Holding the button over each tile for one frame drags the path across it.
            Input.SetMouse(camera.WorldToScreenPoint(tile.position), true);
            yield return null;
        }
        Input.SetMouse(camera.WorldToScreenPoint(tiles[2].position), false);
        // Two seconds cover the walk over two tiles after the release.
        yield return new WaitForSeconds(2);

        Assert.AreSame(tiles[2], player.GetTile());
    }

    [UnityTest]
    public IEnumerator PressingAnEnemyOutOfReach_ThrowsABrick_ThatStunsIt()
    {
        var camera = Camera.main;
        camera.transform.position = new Vector3(0, 10, -5);
        camera.transform.LookAt(Vector3.forward);
        // Facing the player two tiles away: a turn would take it next to the player, whom it kills.
        var zombie = Container.InstantiatePrefab(IntegrationTestUtil.GetZombie(), tiles[2].position, Quaternion.Euler(0, 180, 0), null).GetComponent<Zombie>();
        zombie.brainLoop = ZombieLoop.Create(ZombieAction.Walk(1));
        // brickCount is written through reflection. The player gets one brick, and the throw must
        // spend it.
        typeof(Player).GetProperty("brickCount").SetValue(player, 1);
        var itemUsed = false;
        player.OnItemUsed += () => itemUsed = true;
        yield return null;

        Input.SetMouse(camera.WorldToScreenPoint(zombie.position), true);
        yield return null;
        // This is the zombie's own turn. Ending it still on tiles[2] shows the brick stunned it
        // instead of letting it walk.
        yield return zombie.ProcessTurn().ToAwaitableEnumerator();

        Assert.IsTrue(itemUsed);
        Assert.AreEqual(0, player.brickCount);
        Assert.AreSame(tiles[2], zombie.GetTile());
        Assert.IsFalse(player.isDead);
    }

    [UnityTest]
    public IEnumerator CrackedTile_BreaksUnderThePlayer_WhoFalls()
    {
        Object.DestroyImmediate(tiles[1].gameObject);
        var cracked = CreateBreakableTile(Vector3.forward);
        // One step breaks the tile, so the player falls at z = 1 and never reaches tiles[2].
        cracked.breakSteps = 1;
        var deaths = new List<DeathType>();
        player.OnDie += deaths.Add;
        yield return null;

        Player_AddWaypoint(tiles[0]);
        Player_AddWaypoint(cracked);
        Player_AddWaypoint(tiles[2]);
        yield return Player_Run();

        Assert.IsTrue(cracked.isFullyBreaked);
        Assert.AreEqual(new[] {DeathType.FallInHole}, deaths);
        Assert.AreSame(cracked, player.GetTile());
    }

    [UnityTest]
    public IEnumerator Collectable_OnThePath_StoresItsKey()
    {
        var progress = new Progress();
        Container.Bind<ICollectableProgress>().FromInstance(progress);
        var collectable = Container.InstantiatePrefab(IntegrationTestUtil.GetCollectable(), Vector3.forward * 2, Quaternion.identity, null).GetComponent<Collectable>();
        // m_key is private. Setting a known key lets the test check what was stored.
        typeof(Collectable).GetField("m_key", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(collectable, "clue");

        foreach (var tile in tiles)
        {
            Player_AddWaypoint(tile);
        }
        yield return Player_Run();

        Assert.IsTrue(progress.HasKey("clue"));
        Assert.AreSame(tiles[2], player.GetTile());
    }

    [UnityTest]
    public IEnumerator Zombie_KillsThePlayerWhoStepsInFrontOfIt()
    {
        // Facing -Z from z = 2, so the player's step to z = 1 puts it right in front of the
        // zombie.
        var zombie = Container.InstantiatePrefab(IntegrationTestUtil.GetZombie(), Vector3.forward * 2, Quaternion.Euler(0, 180, 0), null).GetComponent<Zombie>();
        yield return null;

        Player_AddWaypoint(tiles[0]);
        Player_AddWaypoint(tiles[1]);
        yield return Player_Run();

        Assert.IsTrue(player.isDead);
        Assert.IsTrue(zombie.isEating);
    }

    [UnityTest]
    public IEnumerator Wall_BetweenTwoTiles_KeepsThePathFromCrossingIt()
    {
        // The wall stands halfway between tiles[0] and tiles[1], so the second waypoint is refused
        // and one is left.
        Object.Instantiate(Resources.Load<GameObject>("Prefabs/Wall"), Vector3.forward * .5f, Quaternion.identity);
        yield return null;

        Player_AddWaypoint(tiles[0]);
        Player_AddWaypoint(tiles[1]);

        Assert.AreEqual(1, player.waypointList.Count);
        Assert.IsTrue(Tile.HasWall(tiles[1], tiles[0]));
    }

    [UnityTest]
    public IEnumerator StoppingInTheEndTrigger_FiresItsSignal()
    {
        // Firing a signal that was not declared throws, so it is declared before the trigger
        // exists.
        Container.DeclareSignal<PlayerStopsAtEndTriggerSignal>();
        var stops = 0;
        Container.Resolve<PlayerStopsAtEndTriggerSignal>().Listen(() => stops++);
        var trigger = Container.InstantiatePrefab(Resources.Load<GameObject>("Prefabs/EndStageTrigger"), Vector3.forward * 2, Quaternion.identity, null).GetComponent<EndStageTrigger>();
        yield return null;

        foreach (var tile in tiles)
        {
            Player_AddWaypoint(tile);
        }
        yield return Player_Run();

        Assert.IsTrue(trigger.hasPlayerInside);
        // The signal fires exactly once, though the player ends inside the trigger.
        Assert.AreEqual(1, stops);
    }

    class Progress : ICollectableProgress
    {
        readonly List<string> keys = new List<string>();

        public void StoreKey(string key) => keys.Add(key);

        public bool HasKey(string key) => keys.Contains(key);
    }
}
