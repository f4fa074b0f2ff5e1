namespace Entities.Human
{
    /// <summary>
    /// How an entity died.
    /// </summary>
    public enum DeathType
    {
        Suffocated,
        Knife,
        Zombie,
        FallInHole,
        Shot,
        OutOfMoves
    }

    public delegate void DeathDelegate(DeathType deathType);
}
