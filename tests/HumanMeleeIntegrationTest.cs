/*
 * Checks how a melee human chasing the player reacts to a breakable tile on an eight-tile lane.
 * Each test lays tiles at z 0 to 7 and may swap one for a BreakableTile with a chosen breakSteps
 * value. It then forces the human into its detected state by reflection, runs one turn under a
 * five-second timeout, and asserts who died. The human starts on tile 4 facing the player, who is
 * moved to the origin.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using NUnit.Framework;
using UniRx;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;
using Object = UnityEngine.Object;

public class HumanMeleeIntegrationTest : EntityIntegrationTest_Base
{
    private Entities.Human.HumanMelee humanMelee;
    
    [SetUp]
    public void Init()
    {
        // A yaw of 180 degrees turns the human to face negative z, back toward the player at the
        // origin.
        humanMelee = Container.InstantiatePrefab(IntegrationTestUtil.GetHumanMeleePrefab(), Vector3.forward * 4, Quaternion.Euler(0f, 180f, 0f), null).GetComponent<Entities.Human.HumanMelee>();
        player.position = Vector3.zero;
    }
    
    [UnityTest]
    public IEnumerator ChasePlayer_HoleOnTheWayLevel1_KillPlayer()
    {
        // Arrange
        var tiles = Enumerable.Range(0, 8).Select(i => CreateTile(Vector3.forward * i)).ToArray();

        // DestroyImmediate removes the plain tile at once instead of at the end of the frame, so
        // it never coexists with the breakable tile placed at the same point.
        Object.DestroyImmediate(tiles[1].gameObject);
        tiles[1] = CreateBreakableTile(Vector3.forward);
        
        var breakableTile = (BreakableTile) tiles[1];
        // With breakSteps 0 on the tile between them, the player is expected to die. The next test
        // sets 1 on the same tile and expects the human to die while the player lives.
        breakableTile.breakSteps = 0;

        PlayerDetected();
        // One frame passes so the objects just created have started before the turn runs.
        yield return null;

        // Act
        yield return humanMelee.ProcessTurn().Timeout(TimeSpan.FromSeconds(5)).StartAsCoroutine();
        yield return new WaitForSeconds(1f);

        // Assert
        Assert.IsTrue(player.isDead, "player.isDead");
    }
    
    [UnityTest]
    public IEnumerator ChasePlayer_HoleOnTheWayLevel2_HumanFallInTheHole()
    {
        // Arrange
        var tiles = Enumerable.Range(0, 8).Select(i => CreateTile(Vector3.forward * i)).ToArray();

        Object.DestroyImmediate(tiles[1].gameObject);
        tiles[1] = CreateBreakableTile(Vector3.forward);

        var breakableTile = (BreakableTile) tiles[1];
        breakableTile.breakSteps = 1;

        PlayerDetected();
        yield return null;

        // Act
        yield return humanMelee.ProcessTurn().Timeout(TimeSpan.FromSeconds(5)).StartAsCoroutine();
        yield return new WaitForSeconds(1f);

        // Assert
        Assert.IsFalse(player.isDead, "player.isDead");
        Assert.IsTrue(humanMelee.isDead, "humanMelee.isDead");
    }
    
    [UnityTest]
    public IEnumerator ChasePlayer_NothingBlockingTheWay_KillPlayer()
    {
        // Arrange
        var tiles = Enumerable.Range(0, 8).Select(i => CreateTile(Vector3.forward * i)).ToArray();

        PlayerDetected();
        yield return null;

        // Act
        yield return humanMelee.ProcessTurn().Timeout(TimeSpan.FromSeconds(5)).StartAsCoroutine();
        yield return new WaitForSeconds(1f);

        // Assert
        Assert.IsTrue(player.isDead, "player.isDead");
    }
    
    [UnityTest]
    public IEnumerator ChasePlayer_PlayerOverTheHoleLevel_KillPlayer([Values(0,1)] int holeLevel)
    {
        // Arrange
        var tiles = Enumerable.Range(0, 8).Select(i => CreateTile(Vector3.forward * i)).ToArray();

        // Here the breakable tile is under the player. For both holeLevel cases, 0 and 1, the
        // human is expected to stop on tile 1 next to the player, stay alive and kill it.
        Object.DestroyImmediate(tiles[0].gameObject);
        tiles[0] = CreateBreakableTile(Vector3.zero);
        
        var breakableTile = (BreakableTile) tiles[0];
        breakableTile.breakSteps = holeLevel;

        PlayerDetected();
        yield return null;

        // Act
        yield return humanMelee.ProcessTurn().Timeout(TimeSpan.FromSeconds(5)).StartAsCoroutine();
        yield return new WaitForSeconds(1f);

        // Assert
        var humanExpectedTile = tiles[1];
        var humanCurrentTile = humanMelee.GetTile();
        
        Assert.IsTrue(player.isDead, "player.isDead"); 
        Assert.IsFalse(humanMelee.isDead, "humanMelee.isDead"); 
        Assert.AreSame(humanExpectedTile, humanCurrentTile,  "Humano não está parado no tile esperado");
    }

    private void PlayerDetected()
    {
        // GetMethod returns null if this private method is renamed, and the following Invoke then
        // throws.
        var mi = typeof(Entities.Human.HumanMelee).GetMethod("PlayerDetected", BindingFlags.NonPublic | BindingFlags.Instance);
        mi.Invoke(humanMelee, null);
    }
}
