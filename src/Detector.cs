/*
 * Finds entities by raycasting against the Interactable, Player, Wall and Human layers, and
 * accepts a hit only if the whole-unit points between origin and entity all lie on tiles. Every
 * public lookup funnels into GetEntityFromDirection<T>(position, direction, distance). The
 * transform-based overloads take position and direction from this object, and
 * DetectWithoutTransform takes them from a caller-supplied origin and forward vector. The
 * DirectionToDetect rows set in the inspector are tried in order, and the first hit wins.
 */
using Extensions;
using Sirenix.OdinInspector;
using UnityEngine;

public class Detector : MonoBehaviour
{
    [TableList]
    public DirectionToDetect[] directionsToDetect;

    /// <summary>
    /// Scans directionsToDetect in array order and reports the first entity found; with no hit it
    /// returns false and leaves entity at default.
    /// </summary>
    public bool TryDetect<T>(out T entity) where T : IEntity
    {
        entity = GetEntityFromDirections<T>(directionsToDetect);

        return entity != null;
    }

    public bool TryGetEntityFromDirection<T>(Direction direction, out T tEntity)
        where T : IEntity
    {
        // Uses an unlimited ray length, so the nearest masked collider in that direction alone
        // decides the result.
        return TryGetEntityFromDirection(direction, float.PositiveInfinity, out tEntity);
    }
    
    public bool TryGetEntityFromDirection<T>(Direction direction, float distance, out T tEntity)
        where T : IEntity
    {
        tEntity = GetEntityFromDirection<T>(direction, distance);
        return tEntity != null;
    }

    /// <summary>
    /// Stops at the first direction that yields an entity; an empty array returns null without
    /// casting any ray.
    /// </summary>
    public IEntity GetEntityFromDirections(DirectionToDetect[] direction)
    {
        IEntity entity = null;

        foreach (var d in direction)
        {
            // Each row's int distance widens to a float ray length.
            entity = GetEntityFromDirection(d.direction, d.distance);

            if (entity != null)
            {
                break;
            }
        }
        
        return entity;
    }

    public T GetEntityFromDirections<T>(DirectionToDetect[] direction) where T : IEntity
    {
        T entity = default(T);
        
        foreach (var d in direction)
        {
            entity = GetEntityFromDirection<T>(d.direction, d.distance);

            if (entity != null)
            {
                break;
            }
        }
        
        return entity;
    }

    [System.Obsolete("Encontrar entidade usando Transform não será mais suportado")]
    public IEntity GetEntityFromDirection(Direction direction, float distance = float.PositiveInfinity)
    {
        // The grid direction becomes a world vector via DirectionToRelativeVector3 with this
        // transform, and the ray starts at this object's own position.
        var dir = direction.DirectionToRelativeVector3(transform);
        return GetEntityFromDirection(transform.position, dir, distance);
    }
    
    [System.Obsolete("Encontrar entidade usando Transform não será mais suportado")]
    public T GetEntityFromDirection<T>(Direction direction, float distance = float.PositiveInfinity) where T : IEntity
    {
        var dir = direction.DirectionToRelativeVector3(transform);
        return GetEntityFromDirection<T>(transform.position, dir, distance);
    }

    public IEntity GetEntityFromDirection(Vector3 position, Vector3 direction, float distance = float.PositiveInfinity)
    {
        return GetEntityFromDirection<IEntity>(position, direction, distance);
    }

    public T GetEntityFromDirection<T>(Vector3 position, Vector3 direction, float distance = float.PositiveInfinity) where T : IEntity
    {
        // The mask is rebuilt on every call from these four layer names; colliders on other layers
        // are invisible to the ray.
        var mask = LayerMask.GetMask("Interactable", "Player", "Wall", "Human");

        // Raycast reports only the nearest masked collider, so a wall, or any collider without a T
        // component, standing in front hides entities behind it and the method returns default.
        if (Physics.Raycast(position, direction, out var hit, distance, mask))
        {
            // The component is looked up only on the transform the hit reports, not on its parents
            // or children.
            var entity = hit.transform.GetComponent<T>();
            // Even a clear ray is rejected when the straight path from the origin to the entity
            // crosses a point with no tile.
            if (entity != null && !HasNullTileOnWay(position, entity.position))
                return entity;
        }

        return default;
    }

    public T DetectWithoutTransform<T>(Direction direction, float distance, Vector3 origin, Vector3 forwardDirection) where T : IEntity
    {
        // Maps a grid direction onto the supplied forward vector by rotating about world up. With
        // forward (0,0,1), Left gives (-1,0,0) and Right gives (1,0,0); any other enum value
        // throws.
        Vector3 WorldDirection(Direction dir) => direction switch
        {
            Direction.Forward => forwardDirection,
            Direction.Backward => -forwardDirection,
            Direction.Left => Quaternion.AngleAxis(-90, Vector3.up) * forwardDirection,
            Direction.Right => Quaternion.AngleAxis(90, Vector3.up) * forwardDirection,
            _ => throw new System.ArgumentOutOfRangeException(nameof(direction), direction, null)
        };

        return GetEntityFromDirection<T>(origin, WorldDirection(direction), distance);
    }

    /// <summary>
    /// Same search as TryDetect, but from a caller-supplied origin and facing, so it can probe from
    /// any point without moving this object.
    /// </summary>
    public T DetectWithoutTransform<T>(Vector3 origin, Vector3 forwardDirection) where T : IEntity
    {
        Vector3 WorldDirection(Direction direction) => direction switch
        {
            Direction.Forward => forwardDirection,
            Direction.Backward => -forwardDirection,
            Direction.Left => Quaternion.AngleAxis(-90, Vector3.up) * forwardDirection,
            Direction.Right => Quaternion.AngleAxis(90, Vector3.up) * forwardDirection,
            _ => throw new System.ArgumentOutOfRangeException(nameof(direction), direction, null)
        };

        foreach (var item in directionsToDetect)
        {
            var entity = GetEntityFromDirection<T>(origin, WorldDirection(item.direction), item.distance);
            if (entity != null)
            {
                return entity;
            }
        }

        return default;
    }

    public bool HasNullTileOnWay(Vector3 from, Vector3 to)
    {
        // Samples the line at whole-unit steps and skips both ends. From (0,0,0) to (3,0,0) the
        // distance is 3, so (1,0,0) and (2,0,0) are checked. Entities closer than 1.5 units round
        // to at most 1, so no point is checked and the result is false.
        var dir = (to - from).normalized;
        var distance = Mathf.RoundToInt(Vector3.Distance(from, to));
        
        for (int i = 1; i < distance; i++)
        {
            var t = Tile.GetTileAtPoint(from + dir * i);
            if (t == null)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Inspector row pairing a direction with its maximum ray length; rows are tried top to bottom.
    /// </summary>
    [System.Serializable]
    public struct DirectionToDetect
    {
        public Direction direction;
        public int distance;
        public DirectionToDetect(Direction direction, int distance)
        {
            this.direction = direction;
            this.distance = distance;
        }
    }
}
