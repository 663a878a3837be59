namespace UiPath.Orchestrator.Packages
{
    /// <summary>
    /// The purpose of a feed as the application shows it: the tenant's processes or libraries
    /// feeds, a tenant or folder feed, or a user's personal workspace feed.
    /// </summary>
    public enum FeedType
    {
        Processes,
        Libraries,
        Tenant,
        Folder,
        UserPersonalWorkspace,
    }
}
