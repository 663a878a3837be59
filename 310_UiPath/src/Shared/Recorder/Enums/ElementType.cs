namespace UiPath.Shared.Recorder.Enums
{
    /// <summary>
    /// The role of a selected element: the target, one of its anchors, or the container they are in; an element
    /// under the pointer that can't be picked; a text or another element shown by a detection.
    /// </summary>
    public enum ElementType
    {
        Default,
        Target,
        Anchor,
        Container,
        NonInteractive,
        Text,
        NonText,
    }
}
