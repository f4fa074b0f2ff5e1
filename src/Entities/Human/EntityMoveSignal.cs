using Zenject;

namespace Entities.Human
{
    /// <summary>
    /// Fired by an entity each time it reaches a tile (or ends a move in place); watchers check what they now see.
    /// </summary>
    public class EntityMoveSignal : Signal<IEntity, EntityMoveSignal>
    {
    }
}
