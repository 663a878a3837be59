using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Synchronization;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;

namespace UiPath.TestManagementHub.UserManagement.Services.Schedulers;

/// <summary>
/// Queues the first sessions cleanup run, one interval after start, when the cleanup is enabled and
/// no run of it is queued yet; the interceptor chains the runs after it.
/// </summary>
public class UserSessionsCleanupTasksInitializer : IBackgroundTaskInitializer
{
    public static readonly Guid CleanupTaskCorrelationId = new("5B0E3A1C-8F4D-4B7E-9C21-6A3D2E7F1B90");

    private readonly IBackgroundTaskService<CoreBackgroundTask> _taskService;
    private readonly ISynchronizerFactory _synchronizerFactory;
    private readonly IOptions<UserSessionsCleanupConfigs> _configuration;

    public UserSessionsCleanupTasksInitializer(IBackgroundTaskService<CoreBackgroundTask> taskService, ISynchronizerFactory synchronizerFactory, IOptions<UserSessionsCleanupConfigs> configuration)
    {
        _taskService = taskService ?? throw new ArgumentNullException(nameof(taskService));
        _synchronizerFactory = synchronizerFactory ?? throw new ArgumentNullException(nameof(synchronizerFactory));
        _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
    }

    public Task InitializeAsync(CancellationToken ct)
    {
        if (!_configuration.Value.Enabled)
        {
            return Task.CompletedTask;
        }

        // One lock for every instance, so the count check and the enqueue don't interleave.
        return _synchronizerFactory.GetSynchronizer(UserSessionsCleanupBackgroundTaskHandler.HandlerName).LockAsync(async lockCt =>
        {
            var taskCount = await _taskService.GetTaskCountByCorrelationIdAsync(CleanupTaskCorrelationId, lockCt);
            if (taskCount.HasNoTasks())
            {
                await _taskService.EnqueueAsync<UserSessionsCleanupBackgroundTaskHandler>(new UserSessionsCleanupBackgroundTaskArgs(),
                    new BackgroundTaskOptions { CorrelationId = CleanupTaskCorrelationId, ScheduledTime = DateTime.UtcNow.AddSeconds(_configuration.Value.ScheduleInterval) }, lockCt);
            }
        }, ct: ct);
    }
}
