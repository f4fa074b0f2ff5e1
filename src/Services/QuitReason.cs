namespace Services
{
    /// <summary>
    /// Why the player last left a level for the main menu; None until a level is left.
    /// </summary>
    public enum QuitReason
    {
        None,
        Quit,
        Continue
    }
}
