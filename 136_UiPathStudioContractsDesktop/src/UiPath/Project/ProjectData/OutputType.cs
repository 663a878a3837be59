namespace UiPath.Project.ProjectData
{
    /// <summary>
    /// What a project builds into.
    /// </summary>
    public enum OutputType
    {
        Process,
        Library,
        Tests
    }
}
