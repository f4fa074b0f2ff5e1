/*
 * Drives the player along queued waypoints over a lane of tiles and checks what happens on the
 * way. The cases cover picking up a brick, killing each enemy type, chaining two actions in one
 * run, and stopping short of a collectable that cannot share a tile. The base setup installs the
 * scene, and this fixture moves the player to the origin, so tile i sits at z = i with the player
 * on tile 0. Enemy tests are parameterized by type through allEnemiesTypes.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Interactables;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;
using Object = UnityEngine.Object;

public class PlayerIntegrationTest : EntityIntegrationTest_Base
{
    /// <summary>
    /// This must be static for NUnit's ValueSource. Its three types give three cases per
    /// single-type test and nine per two-type test.
    /// </summary>
    private static readonly Type[] allEnemiesTypes = new[] {typeof(Zombie), typeof(Entities.Human.HumanRanged), typeof(Entities.Human.HumanMelee)};
    
    [SetUp]
    public void Init()
    {
        player.position = Vector3.zero;
    }

    [UnityTest]
    public IEnumerator TakeBrick()
    {
        // Arrange
        for (var i = 0; i < 5; i++)
        {
            CreateTile(Vector3.forward * i);
        }

        Object.Instantiate(IntegrationTestUtil.GetBrick(), Vector3.forward * 3, Quaternion.identity);

        // The waypoints cover tiles 0 to 3 and end on the brick's tile 3, so one run should leave
        // brickCount at 1.
        for (var i = 0; i < 4; i++)
        {
            var tile = Tile.GetTileAtPoint(Vector3.forward * i);
            Player_AddWaypoint(tile);
        }

        // Act 
        yield return Player_Run();

        // Assert
        Assert.AreEqual(1, player.brickCount);
    }
    
    [UnityTest]
    public IEnumerator Kill_Enemy([ValueSource(nameof(allEnemiesTypes))] Type enemyType)
    {
        //Arrange
        var tiles = Enumerable.Range(0, 5).Select(i => CreateTile(Vector3.forward * i)).ToArray();
        // The enemy is the first prefab found for the given type, placed on tile 4. The path below
        // ends on that tile.
        var enemy = Container.InstantiatePrefab(IntegrationTestUtil.FindAssets(enemyType).First(), Vector3.forward * 4, Quaternion.identity, null).GetComponent<IEntity>();
        for (var i = 0 ; i <= 4; i++)
        {
            Player_AddWaypoint(tiles[i]);
        }
        
        //Act
        yield return Player_Run();
        
        //Assert
        Assert.IsTrue(enemy.isDead);
    }
    
    /// <summary>
    /// Both parameters draw from allEnemiesTypes, so NUnit runs all nine ordered pairs, including
    /// the same type twice.
    /// </summary>
    [UnityTest]
    public IEnumerator DoubleAction_BetweenEnemies([ValueSource(nameof(allEnemiesTypes))] Type enemieAType, [ValueSource(nameof(allEnemiesTypes))] Type enemieBType)
    {
        // Arrange
        var tiles = Enumerable.Range(0, 8).Select(i => CreateTile(Vector3.forward * i)).ToArray();
        
        var entityA = Container.InstantiatePrefab(IntegrationTestUtil.FindAssets(enemieAType).First(), Vector3.forward * 4, Quaternion.identity, null).GetComponent<IEntity>();
        var entityB = Container.InstantiatePrefab(IntegrationTestUtil.FindAssets(enemieBType).First(), Vector3.forward * 6, Quaternion.identity, null).GetComponent<IEntity>();


        // The path passes enemy A on tile 4 and ends on tile 6. The player is expected to kill
        // both enemies and finish on B's tile.
        for (var i = 0 ; i <= 6; i++)
        {
            Player_AddWaypoint(tiles[i]);
        }

        //Act
        yield return Player_Run();

        // Assert
        var playerTile = player.GetTile();
        var entityBTile = Tile.GetTileAtPoint(entityB.position);
        
        Assert.IsTrue(entityA.isDead);
        Assert.IsTrue(entityB.isDead);
        Assert.AreSame(entityBTile, playerTile);
    }
    
    [UnityTest]
    public IEnumerator DoubleAction_EnemyToBrick([ValueSource(nameof(allEnemiesTypes))] Type enemyType)
    {
        // Arrange
        var tiles = Enumerable.Range(0, 8).Select(i => CreateTile(Vector3.forward * i)).ToArray();
        
        var entity = Container.InstantiatePrefab(IntegrationTestUtil.FindAssets(enemyType).First(), Vector3.forward * 4, Quaternion.identity, null).GetComponent<IEntity>();
        // Like the enemy, the brick sits on the path's final tile. The player should end there
        // with one brick.
        var brick = Container.InstantiatePrefab(IntegrationTestUtil.GetBrick(), Vector3.forward * 6, Quaternion.identity, null).GetComponent<Brick>();
        for (var i = 0 ; i <= 6; i++)
        {
            Player_AddWaypoint(tiles[i]);
        }

        // Act
        yield return Player_Run();

        // Assert
        var playerTile = player.GetTile();
        var brickTile = Tile.GetTileAtPoint(brick.position);
        
        Assert.IsTrue(entity.isDead);
        Assert.AreEqual(1, player.brickCount);
        Assert.AreSame(brickTile, playerTile);
    }

    [UnityTest]
    public IEnumerator DoubleAction_EnemyToNonWalkableInteractable([ValueSource(nameof(allEnemiesTypes))] Type enemyType, [NUnit.Framework.Range(1,3)] int distance)
    {
        // Arrange
        var tiles = Enumerable.Range(0, 8).Select(i => CreateTile(Vector3.forward * i)).ToArray();
        
        var enemy = Container.InstantiatePrefab(IntegrationTestUtil.FindAssets(enemyType).First(), Vector3.forward * 4, Quaternion.identity, null).GetComponent<IEntity>();
        var collectable = Container.InstantiatePrefab(IntegrationTestUtil.GetCollectable(), Vector3.forward * (4 + distance), Quaternion.identity, null).GetComponent<Collectable>();
        
        // Clears the private m_canJoinTile flag so the collectable's tile cannot be entered. If
        // the field is renamed, GetField returns null and SetValue throws despite the
        // null-forgiving operator.
        typeof(Collectable).GetField("m_canJoinTile", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(collectable, false);

        for (var i = 0 ; i <= 4 + distance; i++)
        {
            Player_AddWaypoint(tiles[i]);
        }

        //Act
        yield return Player_Run();
        
        // Assert
        var playerTile = player.GetTile();
        // The player should stop one tile short of the collectable, on 3 + distance. For distance
        // 2, the collectable is on tile 6 and the player ends on tile 5. For distance 1, that is
        // tile 4, where the enemy stood.
        var expectecPlayerTile = Tile.GetTileAtPoint(Vector3.forward * (3 + distance));
        
        Assert.IsTrue(enemy.isDead, "enemy.isDead");
        Assert.IsTrue(collectable.alreadyInteracted, "collectable.alreadyInteracted");
        Assert.AreSame(expectecPlayerTile, playerTile, $"O jogador não está parando na tile correta.\nExpected: {expectecPlayerTile.position}\nCurrent:{playerTile.position}");
    }
}
