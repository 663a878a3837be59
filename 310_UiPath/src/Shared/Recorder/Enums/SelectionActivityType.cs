namespace UiPath.Shared.Recorder.Enums
{
    /// <summary>
    /// The kind of activity a selection is made for.
    /// </summary>
    internal enum SelectionActivityType
    {
        Default,
    }
}
