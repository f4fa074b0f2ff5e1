/*
 * Runs a ranged human's turns against a scripted HumanBrain of Loop.Rotate steps. Each test checks
 * both the resulting facing and the rotation recorded in skipTurn.prevTurnData. Unlike the entity
 * tests, this fixture derives straight from ZenjectIntegrationTestFixture and installs only an
 * EntityMoveSignal declaration and an EnemyIcons binding. The human is spawned at the origin with
 * identity rotation before each test, so every expected rotation starts from yaw 0.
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

[TestFixture]
public class HumanRangedIntegrationTest : ZenjectIntegrationTestFixture
{
    private HumanRanged prefab;
    private HumanRanged humanRanged;

    [OneTimeSetUp]
    public void Up()
    {
        prefab = IntegrationTestUtil.GetHumanRangedPrefab();
    }

    [SetUp]
    public void Init()
    {
        humanRanged = CreateHuman();
        CommonInstall();
    }

    private void CommonInstall()
    {
        // Bound from the project's icons prefab, as the entity tests' base binds it.
        EnemyIcons enemyIcons = IntegrationTestUtil.FindAssets<EnemyIcons>().Single();
        PreInstall();
        Container.DeclareSignal<EntityMoveSignal>();
        // AsSingle shares one icons instance, where the entity tests' base binds a new instance
        // per consumer.
        Container.Bind<EnemyIcons>().FromComponentInNewPrefab(enemyIcons).AsSingle();
        PostInstall();
    }

    private HumanRanged CreateHuman()
    {
        return Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
    }

    [UnityTest]
    public IEnumerator ProcessTurn_RotatesToRight()
    {
        // Arrange
        humanRanged.brainLoop = new HumanBrain(new[] {Loop.Rotate(Loop.RotateDirection.Right)});

        // Act
        yield return humanRanged.ProcessTurn().ToYieldInstruction();

        // Assert
        Assert.That(humanRanged.transform.forward,
            Is.EqualTo(Quaternion.Euler(0, 90, 0) * Vector3.forward).Using(Comparer.vector3));

    }

    [UnityTest]
    public IEnumerator ProcessTurn_RotatesToLeft()
    {
        // Arrange
        humanRanged.brainLoop = new HumanBrain(new[] {Loop.Rotate(Loop.RotateDirection.Left)});

        // Act
        yield return humanRanged.ProcessTurn().ToYieldInstruction();

        // Assert
        Assert.That(humanRanged.transform.forward,
            Is.EqualTo(Quaternion.Euler(new Vector3(0, -90, 0)) * Vector3.forward).Using(Comparer.vector3));
    }

    [UnityTest]
    public IEnumerator NextTurn_PassNextTurnForSkipTurnCorrectlyAfterProcessTurn()
    {
        // Arrange
        var loop = new[] {Loop.Rotate(Loop.RotateDirection.Right)};
        humanRanged.brainLoop = new HumanBrain(loop);

        // This is computed from the spawn rotation before the turn. Identity combined with a
        // 90-degree turn about up gives yaw 90, which prevTurnData should hold after one Right
        // step.
        var nextRotation = humanRanged.transform.rotation * Quaternion.AngleAxis(90, Vector3.up);

        // Act
        yield return humanRanged.ProcessTurn().ToYieldInstruction();

        // Assert
        Assert.AreEqual(nextRotation.eulerAngles, humanRanged.skipTurn.prevTurnData.eulerAngles);
    }

    [UnityTest]
    public IEnumerator NextTurn_PassNextTurnForSkipTurnCorrectlyAfter10Turns()
    {
        // Arrange
        var loops = new[] {Loop.Rotate(Loop.RotateDirection.Right), Loop.Rotate(Loop.RotateDirection.Left)};
        humanRanged.brainLoop = new HumanBrain(loops);
        
        var targetNextRotation = Quaternion.identity;
        var brainLoopIndex = 0;
        // The loop mirrors the brain's step order, where index 0 is Right and 1 is Left. The
        // expected yaw therefore goes 90, 0, 90, 0 across the ten turns and is checked after each
        // one.
        for (var i = 0; i < 10; i++)
        {
            var targetRotationDirection = loops[brainLoopIndex].rotateDirection;
            var incrementalY = targetRotationDirection == Loop.RotateDirection.Right ? 90 : -90;
            targetNextRotation *= Quaternion.AngleAxis(incrementalY, Vector3.up);

            // The index wraps to 0 on reaching loops.Length, so with two steps it cycles 0, 1, 0,
            // 1.
            if (++brainLoopIndex >= loops.Length)
            {
                brainLoopIndex = 0;
            }

            // Act
            yield return humanRanged.ProcessTurn().ToYieldInstruction();

            // Assert
            Assert.AreEqual(targetNextRotation.eulerAngles, humanRanged.skipTurn.prevTurnData.eulerAngles);
        }
    }
}
