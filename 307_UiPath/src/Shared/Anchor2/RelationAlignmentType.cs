namespace UiPath.Shared.Anchor2
{
    /// <summary>
    /// Side on which the anchor lies relative to the target.
    /// </summary>
    internal enum RelationAlignmentType
    {
        None,
        AnchorOnLeft,
        AnchorOnRight,
        AnchorOnTop,
        AnchorOnBottom
    }
}
