/*
 * Runs level scene scripts on the shared entity test base. The tests show an interior while the
 * player stands in its detector, including after an undo, and let a Human die only once and not
 * after the stage is completed. They also play an environment sound when its time trigger fires
 * and a raven is present. Warning 612, use of an obsolete member, is silenced so the obsolete
 * Human can be used.
 */
#pragma warning disable 612
using System.Collections;
using AudioSystem;
using AudioSystem.Environment;
using Entities;
using Entities.Human;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;

/// <summary>
/// Scene scripts of a level: the interior shown while the player is inside, the obsolete Human's death, and
/// the environment sound.
/// </summary>
public class SceneScriptsTests : EntityIntegrationTest_Base
{
    [UnityTest]
    public IEnumerator ToggleInteriorV2_ShowsTheInteriorWhileThePlayerIsInside_AfterAnUndoToo()
    {
        var house = new GameObject("House");
        // The house stays inactive while its private fields are set through reflection and its
        // components are injected, so they wake with everything in place.
        house.SetActive(false);
        var detector = house.AddComponent<EntityDetector>();
        var renderer = house.AddComponent<Renderer>();
        renderer.material = new Material("interior");
        var toggle = house.AddComponent<ToggleInteriorV2>();
        typeof(ToggleInteriorV2).GetField("detectors", Flags).SetValue(toggle, new[] { detector, null });
        typeof(ToggleInteriorV2).GetField("xRayRenderers", Flags).SetValue(toggle, new[] { renderer });
        Container.Inject(detector);
        Container.Inject(toggle);
        house.SetActive(true);
        yield return null;
        var moved = Container.Resolve<EntityMoveSignal>();

        // At the origin the player is inside the detector and the interior shows, at transparency
        // 1.
        player.position = Vector3.zero;
        moved.Fire(player);
        Assert.AreEqual(1, renderer.material.GetFloat("_Transparency"));
        // Saving the turn here is what lets UndoLastTurn bring the player back to the origin.
        player.SaveTurnData();

        player.position = Vector3.forward * 3;
        moved.Fire(player);
        Assert.AreEqual(0, renderer.material.GetFloat("_Transparency"));

        player.UndoLastTurn();
        // The undo is given a frame to take effect before the material is read again.
        yield return null;
        Assert.AreEqual(1, renderer.material.GetFloat("_Transparency"), "shown again when an undo puts the player back inside");
    }

    [Test]
    public void Human_DiesOnce_AndNotAfterTheStageIsCompleted()
    {
        var stage = new CompletableGameManager();
        var container = new DiContainer();
        container.Bind<IGameManager>().FromInstance(stage);
        Human NewHuman()
        {
            var go = new GameObject("Human");
            // Each Human is injected while inactive, so it wakes already holding the stage's game
            // manager.
            go.SetActive(false);
            var human = go.AddComponent<Human>();
            container.Inject(human);
            return human;
        }

        var deaths = 0;
        var first = NewHuman();
        first.OnDie += () => deaths++;
        first.Die(null);
        // The second Die on the same Human must not raise OnDie again.
        first.Die(null);
        stage.isStageCompleted = true;
        var second = NewHuman();
        // Once the stage counts as completed, a fresh Human ignores Die, so deaths stays at 1.
        second.Die(null);

        Assert.AreEqual(1, deaths);
        Assert.IsTrue(first.isDead);
        Assert.IsFalse(second.isDead);
    }

    [UnityTest]
    public IEnumerator EnvironmentSound_PlaysItsGroupWhenATimeTriggerFires_AndTheConditionHolds()
    {
        var sound = new GameObject("Sound").AddComponent<EnvironmentSound>();
        sound.triggers = new Trigger[] { new TimeTrigger { min = 1, max = 1 } };
        sound.condition = new RavenCondition { hasRavenOnScene = true };
        sound.audioGroup = new AudioGroup { audios = new[] { new Audio { clip = AudioClip.Create("caw", 44100, 1, 44100, false) } } };

        // Setting min and max both to 1 makes the trigger fire at one-second marks. At 1.5 seconds
        // no raven exists, so nothing plays; one second after a raven appears, the group plays.
        yield return new WaitForSeconds(1.5f);
        Assert.IsFalse(sound.audioGroup.isPlaying);

        new GameObject("Raven").AddComponent<Raven>();
        yield return new WaitForSeconds(1);
        Assert.IsTrue(sound.audioGroup.isPlaying);
    }

    /// <summary>
    /// These flags reach the private instance fields that ToggleInteriorV2 keeps.
    /// </summary>
    const System.Reflection.BindingFlags Flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;

    /// <summary>
    /// Naming IGameManager again makes this class re-implement the interface. Calls through
    /// IGameManager then use this settable property rather than the one hidden by new.
    /// </summary>
    class CompletableGameManager : EntityIntegrationTest_Base.FakeGameManager, IGameManager
    {
        public new bool isStageCompleted { get; set; }
    }
}
