namespace UiPath.Shared
{
    /// <summary>
    /// The framework a project targets; Net5, Net6 and NetFramework name the frameworks that the
    /// platform packages are kept for.
    /// </summary>
    public enum TargetFramework
    {
        Legacy,
        Windows,
        Portable,
        Net5,
        Net6,
        NetFramework
    }
}
