namespace UiPath.Shared.Recorder.Enums
{
    /// <summary>
    /// What a selection picks: an element of the screen, or a region drawn on it.
    /// </summary>
    internal enum SelectionMode
    {
        Element,
        Region,
    }
}
