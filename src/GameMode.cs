/// <summary>
/// The two ways a stage is played: the story levels or their hardcore challenges.
/// </summary>
public enum GameMode
{
    History,
    Hardcore
}
