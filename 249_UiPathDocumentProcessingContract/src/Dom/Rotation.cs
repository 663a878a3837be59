namespace UiPath.DocumentProcessing.Contracts.Dom
{
    /// <summary>
    /// The rotation of a page element, in degrees.
    /// </summary>
    public enum Rotation
    {
        Rotation000
    }
}
