namespace UiPath.DocumentProcessing.Contracts.Dom
{
    /// <summary>
    /// The rotation of a page element, in degrees; Unknown where the engine could not tell.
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
        Invalid,

        // The same turns under the names that part 265 uses.
        Rotate0 = Rotation000,
        Rotate90 = CW,
        Rotate180 = Flip,
        Rotate270 = CCW,
        Unknown = Invalid,

        CCW90 = CCW,
        CCW180 = Flip,
        CCW270 = CW,

        // The same turns under the names that part 313's rotator uses: the page as it was, the
        // two quarter turns (which swap the page's width and height) and the half turn.
        Original = Rotation000,
        CUC = CW,
        CCC = Flip,
        CUCCUC = CCW,

        // The same turns under the names that part 313's PDF reader uses.
        R0 = Rotation000,
        R90 = CW,
        R180 = Flip,
        R270 = CCW,
        Nonstandard = Invalid
    }
}
