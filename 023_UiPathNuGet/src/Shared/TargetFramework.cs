namespace UiPath.Shared
{
    /// <summary>The framework a project targets, as its project file names it.</summary>
    public enum TargetFramework
    {
        Legacy,
        Windows,
        Portable,
    }
}
