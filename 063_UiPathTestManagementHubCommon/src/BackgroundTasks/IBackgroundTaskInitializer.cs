/*
 * Contract for an asynchronous setup step that takes a cancellation token.
 */
namespace UiPath.TestManagementHub.Common.BackgroundTasks;

public interface IBackgroundTaskInitializer
{
    Task InitializeAsync(CancellationToken ct);
}
