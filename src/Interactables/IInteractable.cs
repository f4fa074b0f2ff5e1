namespace Interactables
{
    /// <summary>
    /// Something on a tile the player uses when it reaches it; one that cannot be joined is used from the tile before.
    /// </summary>
    public interface IInteractable
    {
        bool canJoinTile { get; }

        void Interact(Player player);
    }
}
