/*
 * Purges expired LLM activities across every tenant and project. ExecuteAsync opens an operation
 * context with tenant and project filtering turned off and a fixed correlation id, then calls
 * PurgeAsync once for each configured purge option in list order. Rescheduling of the next run is
 * left to PurgeExpiredActivitiesTaskInterceptor.
 */
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.AISolutions.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.AISolutions.Abstractions.PurgeActivityOptions;
using UiPath.TestManagementHub.AISolutions.Services;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.AISolutions.BackgroundTasks;

[BackgroundTaskHandler("PurgeExpiredActivitiesTaskHandler")]
public class PurgeExpiredActivitiesTaskHandler : IBackgroundTaskHandler<PurgeExpiredActivitiesTaskArgs, AISolutionsBackgroundTask>
{
    public const string HandlerName = "PurgeExpiredActivitiesTaskHandler";

    /// <summary>
    /// The same correlation id is set on the context of every purge run, whatever id the task
    /// itself carries.
    /// </summary>
    public static readonly Guid BackgroundTaskCorrelationId = new Guid("09DC9B83-C6D8-460A-94B6-30F7761AB51E");

    private readonly ILogger<PurgeExpiredActivitiesTaskHandler> _logger;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly ILlmActivityService _activityService;

    //These options will be iterated in the order they are created.
    private static readonly IList<PurgeAIActivityOptions> _purgeActivities = new List<PurgeAIActivityOptions>
    {
        new PurgeGenerateTestCaseOptions()
    };

    public PurgeExpiredActivitiesTaskHandler(ILogger<PurgeExpiredActivitiesTaskHandler> logger,
        IOperationContextAccessor operationContextAccessor,
        ILlmActivityService activityService)
    {
        _logger = logger;
        _operationContextAccessor = operationContextAccessor;
        _activityService = activityService;
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(PurgeExpiredActivitiesTaskArgs args, AISolutionsBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        _logger.LogInformation($"{HandlerName} started");
        // Filtering is disabled so the purge query is not limited to one tenant or project; the
        // using disposes the context when the method exits, including on exception.
        using var opctx = _operationContextAccessor.SetScoped(context => context
            .WithTenantFilteringDisabled()
            .WithProjectFilteringDisabled()
            .WithCorrelationId(BackgroundTaskCorrelationId));

        // Options run one after another; if one PurgeAsync throws, the remaining options are
        // skipped and the exception leaves ExecuteAsync.
        foreach (var activity in _purgeActivities)
        {
            await _activityService.PurgeAsync(activity);
        }

        _logger.LogInformation($"{HandlerName} finished");
        return BackgroundTaskResult.Ok;
    }
}
