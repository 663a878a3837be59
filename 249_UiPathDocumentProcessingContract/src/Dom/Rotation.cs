namespace UiPath.DocumentProcessing.Contracts.Dom
{
    /// <summary>
    /// The rotation of a page element, in degrees; Unknown where the engine could not tell.
    /// </summary>
    public enum Rotation
    {
        Rotation000,
        Rotate0 = Rotation000,
        Rotate90,
        Rotate180,
        Rotate270,
        Unknown
    }
}
