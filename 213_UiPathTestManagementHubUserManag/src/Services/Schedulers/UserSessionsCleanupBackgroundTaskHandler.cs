using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;

namespace UiPath.TestManagementHub.UserManagement.Services.Schedulers;

/// <summary>
/// The arguments of a user sessions cleanup run; the run takes its settings from the configuration.
/// </summary>
public class UserSessionsCleanupBackgroundTaskArgs
{
}

/// <summary>
/// Deletes the sessions not updated within the retention period (days), in batches of the
/// configured size; the interceptor chains the next run.
/// </summary>
[BackgroundTaskHandler(HandlerName)]
public class UserSessionsCleanupBackgroundTaskHandler : IBackgroundTaskHandler<UserSessionsCleanupBackgroundTaskArgs, CoreBackgroundTask>
{
    public const string HandlerName = "UserSessionsCleanup";

    private readonly IUserSessionService _userSessionService;
    private readonly IOptions<UserSessionsCleanupConfigs> _configuration;
    private readonly ILogger<UserSessionsCleanupBackgroundTaskHandler> _logger;

    public UserSessionsCleanupBackgroundTaskHandler(IUserSessionService userSessionService, IOptions<UserSessionsCleanupConfigs> configuration, ILogger<UserSessionsCleanupBackgroundTaskHandler> logger)
    {
        _userSessionService = userSessionService ?? throw new ArgumentNullException(nameof(userSessionService));
        _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(UserSessionsCleanupBackgroundTaskArgs args, CoreBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        var expiration = DateTime.UtcNow.AddDays(-_configuration.Value.RetentionPeriod);
        var (rounds, deleted) = await _userSessionService.DeleteExpiredSessions(expiration, _configuration.Value.DeleteBatchSize, ct);
        _logger.LogInformation("{HandlerName} deleted {Deleted} sessions in {Rounds} rounds", HandlerName, deleted, rounds);
        return BackgroundTaskResult.Ok;
    }
}
