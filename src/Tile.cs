using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One square of the level grid. Live tiles are found by point (x and z rounded); a tile knows its four neighbours,
/// what stands on it (by rounded position) and the walls (colliders on the "Wall" layer) between tiles.
/// </summary>
public class Tile : MonoBehaviour
{
    static readonly Dictionary<(int, int), Tile> tiles = new Dictionary<(int, int), Tile>();
    static readonly Vector3[] directions = { Vector3.forward, Vector3.right, Vector3.back, Vector3.left };

    (int, int) key;

    public Vector3 position => transform.position;

    /// <summary>
    /// No living entity and nothing that cannot be joined stands here.
    /// </summary>
    public bool isEmpty => !GetObjects<IEntity>().Any(e => !e.isDead) && !GetObjects<Interactables.IInteractable>().Any(i => !i.canJoinTile);

    protected virtual void OnEnable()
    {
        key = KeyOf(transform.position);
        tiles[key] = this;
    }

    protected virtual void OnDisable()
    {
        if (tiles.TryGetValue(key, out var tile) && ReferenceEquals(tile, this))
        {
            tiles.Remove(key);
        }
    }

    static (int, int) KeyOf(Vector3 point) => (Mathf.RoundToInt(point.x), Mathf.RoundToInt(point.z));

    public static Tile GetTileAtPoint(Vector3 point)
    {
        return tiles.TryGetValue(KeyOf(point), out var tile) && tile ? tile : null;
    }

    public static bool TryGetTileAtPoint(Vector3 point, out Tile tile)
    {
        tile = GetTileAtPoint(point);
        return tile != null;
    }

    public static bool HasWall(Vector3 from, Vector3 to)
    {
        var delta = to - from;
        return delta != Vector3.zero && Physics.Raycast(from, delta.normalized, out _, delta.magnitude, LayerMask.GetMask("Wall"));
    }

    public static bool HasWall(Tile from, Tile to)
    {
        return from != null && to != null && HasWall(from.position, to.position);
    }

    public IEnumerable<Tile> GetNeighbors()
    {
        return directions.Select(GetNeighborFromDirection).Where(t => t != null);
    }

    public Tile GetNeighborFromDirection(Vector3 direction)
    {
        return GetTileAtPoint(position + direction);
    }

    public T GetObject<T>()
    {
        return GetObjects<T>().FirstOrDefault();
    }

    public bool TryGetObject<T>(out T obj)
    {
        obj = GetObject<T>();
        return obj != null;
    }

    /// <summary>
    /// Every active component of type T (a class or an interface) whose object stands on this tile.
    /// </summary>
    public IEnumerable<T> GetObjects<T>()
    {
        return FindObjectsOfType<MonoBehaviour>()
            .Where(b => b.gameObject != gameObject && KeyOf(b.transform.position) == key)
            .OfType<T>();
    }
}
