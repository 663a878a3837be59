/*
 * Operation names; nameof makes each value equal its identifier, e.g. PollingSync.
 */
namespace UiPath.TestManagementHub.Common;

public static class TmhOperations
{
    public const string PollingSync = nameof(PollingSync);

    public const string EventHubBatchProcessing = nameof(EventHubBatchProcessing);

    public const string BackgroundTasks = nameof(BackgroundTasks);
}
