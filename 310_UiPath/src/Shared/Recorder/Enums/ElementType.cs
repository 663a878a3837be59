namespace UiPath.Shared.Recorder.Enums
{
    /// <summary>
    /// The role of a selected element: the target, one of its anchors, or the container they are in.
    /// </summary>
    internal enum ElementType
    {
        Default,
        Target,
        Anchor,
        Container,
    }
}
