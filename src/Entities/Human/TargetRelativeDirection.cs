namespace Entities.Human
{
    /// <summary>
    /// Which side of a target an entity stands on, relative to the target's facing.
    /// </summary>
    public enum TargetRelativeDirection
    {
        FrontToYou,
        BackToYou,
        Left,
        Right
    }
}
