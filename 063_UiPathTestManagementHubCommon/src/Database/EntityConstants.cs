namespace UiPath.TestManagementHub.Common.Database;

/// <summary>
/// Options of background tasks that a connector queues again after a run: no retries, and a
/// minute to finish, as for its first run.
/// </summary>
public static class EntityConstants
{
    public const int DefaultMaxRetriesBackgroundTask = 0;

    public static readonly TimeSpan DefaultBackgroundTaskTimeout = TimeSpan.FromSeconds(60);
}
