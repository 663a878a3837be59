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
        AnchorOnBottom,

        // Where the target sits relative to the anchor, as the element relation data (and part
        // 275) names it.
        Above,
        Below,
        Left,
        Right,
        Inside,
        Top = Above,
        RightOf = Right
    }
}
