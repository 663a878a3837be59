namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// Where an action should appear
    /// </summary>
    public enum DashboardActionScope
    {
        /// <summary>
        /// Shown whether or not a project is open.
        /// </summary>
        Global,
        WhileUnversionedProjectOpened,
        WhileVersionedProjectOpened,
        Project,
        GlobalOnly,
        GlobalAndProjectContext
    }
}
