namespace Extensions
{
    /// <summary>
    /// An object that can show an outline around itself.
    /// </summary>
    public interface IHighlightObject
    {
        void ShowOutline();

        void HideOutline();

        void SetOutline(bool state);
    }
}
