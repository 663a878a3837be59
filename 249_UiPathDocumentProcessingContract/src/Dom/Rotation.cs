namespace UiPath.DocumentProcessing.Contracts.Dom
{
    /// <summary>
    /// The rotation of a page element, in degrees.
    /// </summary>
    public enum Rotation
    {
        Rotation000,

        // The turns that part 432 names: none, a quarter clockwise, a half, a quarter counter-clockwise,
        // and a turn that is none of those.
        None = Rotation000,
        CW,
        Flip,
        CCW,
        Invalid
    }
}
