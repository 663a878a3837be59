namespace UiPath.Shared.Recorder.Enums
{
    /// <summary>
    /// The mouse button of a click that a selection window hands on.
    /// </summary>
    internal enum SelectionMouseButton
    {
        Left,
        Middle,
        Right,
        Other,
    }
}
