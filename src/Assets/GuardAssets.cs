/*
 * Registers factories with Host for the two guard prefabs and the icons prefab. Each guard factory
 * calls Controller for the shared parameters and states, adds its own states through State, and
 * hands the controller to Guard. Guard puts the collider, animator, animation script, detector,
 * skip-turn script and guard script on one object. Private serialized fields are filled by name
 * through SerializedField.Set.
 */
using System.Runtime.CompilerServices;
using Entities.Human;
using Entities.Human.Animation;
using Entities.Human.SkipTurn;
using UniRx.Triggers;
using UnityEngine;
using static SerializedField;

/// <summary>
/// The guards' prefabs (HumanMelee, HumanRanged), the EnemyIcons prefab and the guards' animator
/// controllers. Walks and turns move the guard by root motion as their clips do.
/// </summary>
static class GuardAssets
{
    /// <summary>
    /// Each space-separated word becomes a Trigger parameter in Controller, and the melee and
    /// ranged guards append their own words to it.
    /// </summary>
    const string Common = "onIdleVariation onTurnLeft onTurnRight onAttack onDie onStunned";

    [ModuleInitializer]
    internal static void Register()
    {
        Host.RegisterAsset("Prefabs/HumanMelee", MeleePrefab);
        Host.RegisterAsset("Prefabs/HumanRanged", RangedPrefab);
        Host.RegisterAsset("Prefabs/EnemyIcons", IconsPrefab);
    }

    static GameObject MeleePrefab()
    {
        // The melee guard adds five triggers, the bools isRunning and inAlert, and one int,
        // detectEnemyDirection.
        var c = Controller("HumanMelee", Common + " onTurn180 onWalk onBrake onBeginRun onDetectEnemy",
            "isRunning inAlert", "detectEnemyDirection");
        var idle = c.defaultState;
        // Run loops until isRunning goes false, then returns to the controller's default state.
        // Its EntityMovementStateMachine behaviour is attached to that state.
        var run = State(c, "Run", 1, "onBeginRun", loops: true);
        run.AddBehaviour<EntityMovementStateMachine>();
        c.AddTransition(run, idle).When("isRunning", false);
        // The "detected" tag is neither walk nor turn, so this state gets no
        // ObservableStateMachineTrigger.
        State(c, "Detected", .5f, "onDetectEnemy", "detected");
        State(c, "DontFound", 1, null);
        // A walk moves the guard one unit forward. The turns rotate it -90° for left, 90° for
        // right and 180° for a half turn, and each of these states lasts 0.4 s.
        State(c, "Walk", .4f, "onWalk", "walk").rootMove = Vector3.forward;
        State(c, "TurnLeft", .4f, "onTurnLeft", "turn").rootTurn = -90;
        State(c, "TurnRight", .4f, "onTurnRight", "turn").rootTurn = 90;
        State(c, "Turn180", .4f, "onTurn180", "turn").rootTurn = 180;
        return Guard<HumanMelee, HumanMeleeAnimation, HumanMeleeSkipTurn>("HumanMelee", c).gameObject;
    }

    static GameObject RangedPrefab()
    {
        // Empty bools and ints strings leave only the shared parameters after Controller's Trim.
        var c = Controller("HumanRanged", Common + " onTurnLeftWithShotReaction onTurnRightWithShotReaction onShotReaction onShoot", "", "");
        State(c, "Shoot", .5f, "onShoot");
        State(c, "ShotReaction", .5f, "onShotReaction");
        // The ranged guard's turns last 0.25 s, while the melee guard's last 0.4 s.
        State(c, "TurnLeft", .25f, "onTurnLeft", "turn").rootTurn = -90;
        State(c, "TurnRight", .25f, "onTurnRight", "turn").rootTurn = 90;
        State(c, "TurnLeftWithShotReaction", .25f, "onTurnLeftWithShotReaction", "turn").rootTurn = -90;
        State(c, "TurnRightWithShotReaction", .25f, "onTurnRightWithShotReaction", "turn").rootTurn = 90;
        var guard = Guard<HumanRanged, HumanRangedAnimation, HumanRangedSkipTurn>("HumanRanged", c);
        // Helmet is a child of the guard, but DroppedHelmet has no parent and stays a separate
        // object.
        Set(guard, "selfHelmetGameObject", Host.CreatePrefab("Helmet", guard.transform));
        Set(guard, "helmetPrefab", Host.CreatePrefab("DroppedHelmet"));
        var splash = Host.CreatePrefab("ShotSplash", guard.transform);
        // The shot splash starts hidden.
        splash.SetActive(false);
        Set(guard, "shotSpashGameObject", splash);
        return guard.gameObject;
    }

    static GameObject IconsPrefab()
    {
        var go = Host.CreatePrefab("EnemyIcons");
        go.transform.localPosition = Vector3.up * 2;
        var icons = go.AddComponent<EnemyIcons>();
        // Each word serves both as the child's name and as the EnemyIcons field that receives it,
        // and each child starts hidden.
        foreach (var mark in new[] {"alert", "question", "stun"})
        {
            var child = Host.CreatePrefab(mark, go.transform);
            child.SetActive(false);
            Set(icons, mark, child);
        }
        return go;
    }

    static TGuard Guard<TGuard, TAnimation, TSkipTurn>(string name, AnimatorController controller)
        where TGuard : Human_V2 where TAnimation : Component where TSkipTurn : HumanSkipTurn_Base
    {
        var go = Host.CreatePrefab(name);
        go.layer = LayerMask.NameToLayer("Human");
        go.AddComponent<BoxCollider>();
        go.AddComponent<Animator>().runtimeAnimatorController = controller;
        go.AddComponent<TAnimation>();
        // A guard sees 100 tiles ahead and 1 to each side. GameplayAssets' zombie sees only 1 tile
        // ahead.
        go.AddComponent<Detector>().directionsToDetect = new[]
        {
            new Detector.DirectionToDetect(Direction.Forward, 100),
            new Detector.DirectionToDetect(Direction.Left, 1),
            new Detector.DirectionToDetect(Direction.Right, 1)
        };
        go.AddComponent<TSkipTurn>();
        var guard = go.AddComponent<TGuard>();
        // The field name is used exactly as the guard scripts declare it.
        Set(guard, "outlineRenderes", new Renderer[0]);
        return guard;
    }

    /// <summary>
    /// Parameters (space-separated names) and the states both guards share: Idle (default), Die,
    /// Stunned, IdleVariation and Attack.
    /// </summary>
    static AnimatorController Controller(string name, string triggers, string bools, string ints)
    {
        var c = new AnimatorController(name);
        // Names are split on single spaces, so a double space would yield an empty parameter name.
        foreach (var p in triggers.Split(' ')) c.AddParameter(p, AnimatorControllerParameterType.Trigger);
        // The fixed names are prepended and the result trimmed, so an empty bools string gives
        // exactly "isDead" and "isStunned".
        foreach (var p in ("isDead isStunned " + bools).Trim().Split(' ')) c.AddParameter(p, AnimatorControllerParameterType.Bool);
        foreach (var p in ("IdleVariationIndex attackDirection deathTypeIndex deathFallDirection " + ints).Trim().Split(' ')) c.AddParameter(p, AnimatorControllerParameterType.Int);
        var idle = State(c, "Idle", 1, null, loops: true);
        State(c, "Die", 1, "onDie", loops: true);
        // Stunned loops until isStunned goes false, then goes back to Idle.
        c.AddTransition(State(c, "Stunned", 1, "onStunned", loops: true), idle).When("isStunned", false);
        // IdleVariation can only be entered from Idle, on onIdleVariation, and lasts 2 s without
        // looping.
        c.AddTransition(idle, State(c, "IdleVariation", 2, null)).When("onIdleVariation");
        State(c, "Attack", 1, "onAttack");
        return c;
    }

    /// <summary>
    /// A state entered from any state on its trigger (a living guard's, but for onDie); walks and
    /// turns report their exit to AnimatorExtensions.OnStateExitAsObservable.
    /// </summary>
    static AnimatorState State(AnimatorController c, string name, float length, string trigger, string tag = null, bool loops = false)
    {
        var s = c.AddState(name, length, tag);
        if (loops) s.next = s;
        // Only walk and turn states report their exits, because these are the root-motion moves.
        if (tag == "walk" || tag == "turn") s.AddBehaviour<ObservableStateMachineTrigger>();
        // A state without a trigger gets no entry transition from this method.
        if (trigger == null) return s;
        // A null source means the transition can start from any state.
        var t = c.AddTransition(null, s).When(trigger);
        // Except for onDie, each entry also requires isDead to be false. For example, onTurnLeft
        // fired on a dead guard does not start TurnLeft.
        if (trigger != "onDie") t.When("isDead", false);
        return s;
    }
}
