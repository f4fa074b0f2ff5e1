using System.Linq;
using System.Runtime.CompilerServices;
using Interactables;
using UnityEngine;

/// <summary>
/// The grid (Tile, BreakableTile, Wall), Player, Zombie and interactable (Brick, Collectable, EndStageTrigger)
/// prefabs, and the player's and zombie's animator controllers.
/// </summary>
static class GameplayAssets
{
    [ModuleInitializer]
    internal static void Register()
    {
        Host.RegisterAsset("Prefabs/Tile", () => TilePrefab<Tile>("Tile"));
        Host.RegisterAsset("Prefabs/BreakableTile", () => TilePrefab<BreakableTile>("BreakableTile"));
        Host.RegisterAsset("Prefabs/Wall", WallPrefab);
        Host.RegisterAsset("Prefabs/Player", PlayerPrefab);
        Host.RegisterAsset("Prefabs/Zombie", ZombiePrefab);
        Host.RegisterAsset("Prefabs/Brick", () => Prefab<Brick>("Brick", "Interactable").gameObject);
        Host.RegisterAsset("Prefabs/Collectable", () => Prefab<Collectable>("Collectable", "Interactable").gameObject);
        Host.RegisterAsset("Prefabs/EndStageTrigger", () => Prefab<EndStageTrigger>("EndStageTrigger", "Interactable").gameObject);
    }

    static T Prefab<T>(string name, string layer) where T : Component
    {
        var go = Host.CreatePrefab(name);
        go.layer = LayerMask.NameToLayer(layer);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// A tile's box lies under the point it stands for, its top at the entities' feet.
    /// </summary>
    static GameObject TilePrefab<T>(string name) where T : Tile
    {
        var tile = Prefab<T>(name, "Tile");
        var box = tile.gameObject.AddComponent<BoxCollider>();
        box.center = Vector3.down * .5f;
        return tile.gameObject;
    }

    /// <summary>
    /// A thin wall along x; placed on the edge between two tiles (turned 90° for an edge along z).
    /// </summary>
    static GameObject WallPrefab()
    {
        var go = Host.CreatePrefab("Wall");
        go.layer = LayerMask.NameToLayer("Wall");
        var box = go.AddComponent<BoxCollider>();
        box.center = Vector3.up * .5f;
        box.size = new Vector3(1, 2, .1f);
        return go;
    }

    static GameObject PlayerPrefab()
    {
        return Entity<Player>("Player", "Player").gameObject;
    }

    static GameObject ZombiePrefab()
    {
        var zombie = Entity<Zombie>("Zombie", "Human", "eating");
        zombie.GetComponent<Detector>().directionsToDetect = new[]
        {
            new Detector.DirectionToDetect(Direction.Forward, 1),
            new Detector.DirectionToDetect(Direction.Left, 1),
            new Detector.DirectionToDetect(Direction.Right, 1)
        };
        return zombie.gameObject;
    }

    /// <summary>
    /// An entity (its Detector comes with it if required) with a box and an animator whose controller has Idle
    /// (default), Dead from any state on "die", and a state for "walk" and each further bool, held while it is on.
    /// </summary>
    static T Entity<T>(string name, string layer, params string[] bools) where T : Entity
    {
        var go = Host.CreatePrefab(name);
        go.layer = LayerMask.NameToLayer(layer);
        go.AddComponent<BoxCollider>();
        var controller = new AnimatorController(name);
        var idle = controller.AddState("Idle");
        idle.next = idle;
        controller.AddParameter("die", AnimatorControllerParameterType.Trigger);
        controller.AddParameter("deathType", AnimatorControllerParameterType.Int);
        var dead = controller.AddState("Dead");
        dead.next = dead;
        controller.AddTransition(null, dead).When("die");
        foreach (var parameter in bools.Prepend("walk"))
        {
            controller.AddParameter(parameter, AnimatorControllerParameterType.Bool);
            var state = controller.AddState(char.ToUpper(parameter[0]) + parameter.Substring(1));
            state.next = state;
            controller.AddTransition(idle, state).When(parameter);
            controller.AddTransition(state, idle).When(parameter, false);
        }

        var animator = go.AddComponent<Animator>();
        animator.runtimeAnimatorController = controller;
        animator.applyRootMotion = false;

        var entity = go.AddComponent<T>();
        SerializedField.Set(entity, "outlineRenderes", new Renderer[0]);
        return entity;
    }
}
