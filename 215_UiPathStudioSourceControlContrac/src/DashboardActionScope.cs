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
        GlobalAndProjectContext,
        /// <summary>
        /// Shown where a project is created or opened (with or without one open).
        /// </summary>
        CreateProject
    }
}
