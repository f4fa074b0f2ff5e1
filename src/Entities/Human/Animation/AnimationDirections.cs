namespace Entities.Human.Animation
{
    /// <summary>
    /// The side a melee guard attacks from; its integer value is the attackDirection parameter.
    /// </summary>
    public enum AttackDirection
    {
        Forward,
        Left,
        Right,
        Backward
    }

    /// <summary>
    /// Where a guard saw its enemy; its integer value is the detectEnemyDirection parameter.
    /// </summary>
    public enum EnemyDetectedDirection
    {
        Forward,
        Left,
        Right,
        Backward
    }

    /// <summary>
    /// The way a shot guard falls; its integer value is the deathFallDirection parameter.
    /// </summary>
    public enum FallDirection
    {
        Forward,
        Backward
    }
}
