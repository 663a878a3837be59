namespace UiPath.Project.ProjectData.Metadata
{
    /// <summary>
    /// A project file's state for publishing: included in or excluded from the package, ignored,
    /// or (for a test case) still in work or published.
    /// </summary>
    public enum EditingStatus
    {
        Included,
        Excluded,
        Ignored,
        InWork,
        InProgress,
        Published
    }
}
