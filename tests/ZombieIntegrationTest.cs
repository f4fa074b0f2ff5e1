/*
 * Checks single zombie turns driven by a scripted ZombieLoop: walking a set number of tiles,
 * rotating by a set angle, and killing a human met beside its path. A further test checks that the
 * zombie squares its facing to a right angle once eating ends. The base setup runs first, then the
 * zombie is created at the origin facing positive z, with ten tiles at z 0 to 9. Walking n steps
 * should therefore end on tiles[n].
 */
using System.Collections;
using System.Linq;
using Entities.Human;
using NUnit.Framework;
using UniRx;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;
using Is = NUnit.Framework.Is;

public class ZombieIntegrationTest : EntityIntegrationTest_Base
{
    private Zombie zombiePrefab;
    private Zombie zombie;
    private Tile[] tiles;

    public override void Constructor()
    {
        // The base version runs first so the shared prefabs are loaded alongside the zombie
        // prefab.
        base.Constructor();
        zombiePrefab = IntegrationTestUtil.GetZombie();
    }

    public override void Init()
    {
        // base.Init installs the container, which must happen before the zombie and tiles are
        // instantiated through it.
        base.Init();
        zombie = Container.InstantiatePrefab(zombiePrefab, Vector3.zero, Quaternion.identity, null).GetComponent<Zombie>();
        tiles = Enumerable.Range(0, 10).Select(i => CreateTile(Vector3.forward * i)).ToArray();
    }

    [UnityTest]
    public IEnumerator ProcessTurn_Walk([Values(1, 2, 3)] int walks)
    {
        // Arrange
        zombie.brainLoop = ZombieLoop.Create(ZombieAction.Walk(walks));

        // One frame passes so the zombie and tiles have started before the turn is processed.
        yield return null;

        // Act
        yield return zombie.ProcessTurn().ToAwaitableEnumerator();

        // Assert
        var currentTile = zombie.GetTile();
        var expectedTile = tiles[walks];
        Assert.AreSame(expectedTile, currentTile);
    }

    [UnityTest]
    public IEnumerator ProcessTurn_Rotate([Values(-90, 90, 180)] int angleToRotate)
    {
        // Arrange
        var expectedRotation = Quaternion.Euler(0, angleToRotate, 0);
        
        zombie.brainLoop = ZombieLoop.Create(ZombieAction.Rotate(angleToRotate));
        yield return null;

        // Act
        yield return zombie.ProcessTurn().ToAwaitableEnumerator();

        // Assert
        Assert.That(zombie.transform.eulerAngles,
            Is.EqualTo(expectedRotation.eulerAngles).Using(Comparer.vector3));
    }

    [UnityTest]
    public IEnumerator ProcessTurn_FindHumanOnRightSide_DetectAndKillHuman()
    {
        // Arrange
        var humanTile = CreateTile(Vector3.forward * 2 + Vector3.right);
        var human = Container.InstantiatePrefab(IntegrationTestUtil.GetHumanMeleePrefab(), humanTile.position, Quaternion.identity, null).GetComponent<Entities.Human.HumanMelee>();
        zombie.brainLoop = ZombieLoop.Create(ZombieAction.Walk(3));
        yield return null;

        // Act
        yield return zombie.ProcessTurn().ToAwaitableEnumerator();

        // Assert
        Assert.IsTrue(human.isDead, "human.isDead");
        Assert.IsTrue(zombie.isEating, "zombie.isEating");
    }

    [UnityTest]
    public IEnumerator ProcessTurn_AfterEatingEnds_ZombieRotatesToFit90Degree()
    {
        // Arrange
        var humanTile = CreateTile(Vector3.forward * 2 + Vector3.right);
        var human = Container.InstantiatePrefab(IntegrationTestUtil.GetHumanMeleePrefab(), humanTile.position, Quaternion.identity, null).GetComponent<Entities.Human.HumanMelee>();
        zombie.brainLoop = ZombieLoop.Create(ZombieAction.Walk(3));

        yield return null;

        // Act
        yield return zombie.ProcessTurn().ToAwaitableEnumerator();

        // Assert
        Assert.IsTrue(human.isDead, "human.isDead");

        Assert.IsTrue(zombie.isEating, "zombie.isEating");
        
        // After five seconds, another turn starts every second while isEating holds, via Subscribe
        // without waiting for it to finish. After one more second, the zombie should face yaw 90,
        // toward the side where the human stood.
        yield return new WaitForSeconds(5);

        while (zombie.isEating)
        {
            yield return new WaitForSeconds(1);
            zombie.ProcessTurn().Subscribe();
        }
        yield return new WaitForSeconds(1);
        Assert.That(zombie.transform.eulerAngles,
            Is.EqualTo(Quaternion.Euler(0,90,0).eulerAngles).Using(Comparer.vector3));
    }
}
