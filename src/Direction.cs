/// <summary>
/// A direction relative to an entity's facing.
/// </summary>
public enum Direction
{
    Forward,
    Backward,
    Left,
    Right
}
