namespace UiPath.Project
{
    /// <summary>The configurations that a project's settings hold values for.</summary>
    public enum ProjectConfiguration
    {
        Debug,
        Release
    }
}
