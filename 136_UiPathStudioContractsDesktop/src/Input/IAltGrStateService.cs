namespace UiPath.Studio.Contracts.Desktop.Input
{
    /// <summary>
    /// Tracks the pressed state of the AltGr (AlternateGraphics) key.
    /// </summary>
    public interface IAltGrStateService
    {
        /// <summary>
        /// Determines whether the AltGr (AlternateGraphics) key is currently pressed.
        /// </summary>
        /// <returns>True if AltGr is pressed, otherwise false.</returns>
        bool IsAltGrPressed();
    }
}
