using UnityEngine;

/// <summary>
/// Anything standing on the grid that can be seen, killed or fall: the player, the guards, the zombies.
/// </summary>
public interface IEntity
{
    bool isDead { get; }

    Vector3 position { get; }

    Transform transform { get; }

    void DieByFallOnHole();
}
