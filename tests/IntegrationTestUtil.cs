using System;
using System.Collections.Generic;
using System.Linq;
using Entities.Human;
using Interactables;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Finds the game's registered assets: for a component type, the prefabs holding it; otherwise the assets of the type.
/// </summary>
public static class IntegrationTestUtil
{
    /// <summary>
    /// A component type gives the prefabs that hold that component. Any other type gives the assets
    /// of that type.
    /// </summary>
    public static IEnumerable<Object> FindAssets(Type type)
    {
        return typeof(Component).IsAssignableFrom(type)
            ? Host.Assets.OfType<GameObject>().Where(go => go.GetComponent(type) != null)
            : Host.Assets.Where(type.IsInstanceOfType);
    }

    public static IEnumerable<T> FindAssets<T>() where T : Object
    {
        // Prefabs are turned into their T component, so callers get T rather than a GameObject.
        return FindAssets(typeof(T)).Select(asset => asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)) ? go.GetComponent(typeof(T)) : asset).Cast<T>();
    }

    /// <summary>
    /// Skips breakable tiles, which FindAssets&lt;Tile&gt; returns as well. First throws when none
    /// is left.
    /// </summary>
    public static Tile GetTilePrefab() => FindAssets<Tile>().First(tile => !(tile is BreakableTile));

    public static BreakableTile GetBreakableTilePrefab() => FindAssets<BreakableTile>().First();

    public static GameObject GetHumanMeleePrefab() => FindAssets<HumanMelee>().First().gameObject;

    public static HumanRanged GetHumanRangedPrefab() => FindAssets<HumanRanged>().First();

    public static GameObject GetBrick() => FindAssets<Brick>().First().gameObject;

    public static GameObject GetCollectable() => FindAssets<Collectable>().First().gameObject;

    public static Zombie GetZombie() => FindAssets<Zombie>().First();
}
