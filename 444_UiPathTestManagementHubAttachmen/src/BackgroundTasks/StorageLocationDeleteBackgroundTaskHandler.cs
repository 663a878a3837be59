/*
 * Deletes stored objects in the background. For each location in the task arguments, the handler
 * checks whether the object still exists in storage and, if so, deletes it through a retry helper.
 * It then reports success to the scheduler. The storage client is obtained through a service
 * scope, so the handler itself depends only on the logger and the scope factory.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Storage.Client;
using UiPath.TestManagementHub.Attachment.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Attachment.Services;
using UiPath.TestManagementHub.Common.Helper;

namespace UiPath.TestManagementHub.Attachment.BackgroundTasks;

[BackgroundTaskHandler(HandlerName)]
public class StorageLocationDeleteBackgroundTaskHandler : IBackgroundTaskHandler<StorageLocationDeleteBackgroundTaskArgs, AttachmentBackgroundTask>
{
    public const string HandlerName = nameof(StorageLocationDeleteBackgroundTaskHandler);

    private readonly ILogger<StorageLocationDeleteBackgroundTaskHandler> _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public StorageLocationDeleteBackgroundTaskHandler(
        ILogger<StorageLocationDeleteBackgroundTaskHandler> logger,
        IServiceScopeFactory serviceScopeFactory)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(StorageLocationDeleteBackgroundTaskArgs args, AttachmentBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        _logger.LogInformation("{HandlerName} started.", HandlerName);

        // A new scope is created on each run, so IStorageClientProvider is resolved per execution
        // rather than when the handler is constructed.
        var storageClientProvider = _serviceScopeFactory.CreateScope().ServiceProvider.GetRequiredService<IStorageClientProvider>();
        var storageClient = storageClientProvider.CreateClient();

        foreach (var location in args.Locations)
        {
            var objectExists = await storageClient.ObjectExistsAsync(location, ct);
            // Absent objects are skipped, so rerunning a task over locations that are already
            // deleted issues no deletes.
            if (!objectExists) continue;

            await Retry.IfThrowsAsync(
                async () => await storageClient.DeleteObjectAsync(location, ct),
                _logger);
        }

        // Ok is reached only after every location has been processed. The existence check is not
        // wrapped in the retry, so an exception from it leaves the loop.
        return BackgroundTaskResult.Ok;
    }
}
