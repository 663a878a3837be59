namespace UiPath.Shared
{
    /// <summary>
    /// The framework a project targets.
    /// </summary>
    public enum TargetFramework
    {
        Legacy,
        Windows,
        Portable
    }
}
