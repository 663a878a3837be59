using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.ServiceNow.Connector.Services;

namespace UiPath.TestManagementHub.ServiceNow.Connector.BackgroundTasks;

/// <summary>
/// Pushes the results of one hub test execution, queued by ServiceNowOrchestratorHandler, to the
/// project's ServiceNow connections.
/// </summary>
public class ServiceNowOrchestratorBackgroundTaskHandler : IBackgroundTaskHandler<ServiceNowOrchestratorBackgroundTaskArgs, ServiceNowBackgroundTask>
{
    private readonly ILogger<ServiceNowOrchestratorBackgroundTaskHandler> _logger;
    private readonly IMapper _mapper;
    private readonly IServiceNowTestExecutionFacade _testExecutionFacade;

    public ServiceNowOrchestratorBackgroundTaskHandler(
        ILogger<ServiceNowOrchestratorBackgroundTaskHandler> logger,
        IMapper mapper,
        IServiceNowTestExecutionFacade testExecutionFacade)
    {
        _logger = logger;
        _mapper = mapper;
        _testExecutionFacade = testExecutionFacade;
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(ServiceNowOrchestratorBackgroundTaskArgs args, ServiceNowBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        _logger.LogInformation($"Starting background task {nameof(ServiceNowOrchestratorBackgroundTaskArgs)} with args: {args}");

        var syncExecution = _mapper.Map<SyncTestExecution>(args);
        try
        {
            await _testExecutionFacade.SynchronizeTestExecutionAsync(syncExecution);
            return BackgroundTaskResult.Ok;
        }
        catch (HttpClientApiException ex)
        {
            _logger.LogError(ex, $"Error during ServiceNow synchronization for executionId {args.TmTestExecutionId}:{Environment.NewLine}{ex.ResponseContent}.");
            // Rethrown so the task is marked failed.
            throw;
        }
    }
}
