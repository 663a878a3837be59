using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands;
using UiPath.TestManagementHub.AzureDevOps.Connector.Services;
using UiPath.TestManagementHub.Common.Exceptions;
using AutoMapper;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.BackgroundTasks;

/// <summary>
/// Pushes one synchronized test execution to the Azure DevOps connections of its project, as
/// queued by AzureDevOpsOrchestratorHandler.
/// </summary>
public class AzureDevOpsOrchestratorBackgroundTaskHandler : IBackgroundTaskHandler<AzureDevOpsOrchestratorBackgroundTaskArgs, AzureDevOpsBackgroundTask>
{
    private readonly ILogger<AzureDevOpsOrchestratorBackgroundTaskHandler> _logger;
    private readonly IMapper _mapper;
    private readonly IAzureDevOpsTestExecutionFacade _testExecutionFacade;

    public AzureDevOpsOrchestratorBackgroundTaskHandler(ILogger<AzureDevOpsOrchestratorBackgroundTaskHandler> logger,
        IMapper mapper, IAzureDevOpsTestExecutionFacade testExecutionFacade)
    {
        _logger = logger;
        _mapper = mapper;
        _testExecutionFacade = testExecutionFacade;
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(AzureDevOpsOrchestratorBackgroundTaskArgs args,
        AzureDevOpsBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        _logger.LogInformation($"Starting background task {nameof(AzureDevOpsOrchestratorBackgroundTaskArgs)} for execution {args.TmTestExecutionId}");
        var syncExecution = _mapper.Map<SyncAzureDevOpsTestExecution>(args);
        if (backgroundTask?.CorrelationId is { } correlationId)
        {
            syncExecution.CorrelationId = correlationId;
        }

        try
        {
            await _testExecutionFacade.SynchronizeTestExecutionAsync(syncExecution);
            return BackgroundTaskResult.Ok;
        }
        catch (HttpClientApiException ex)
        {
            _logger.LogError(ex, $"Error during AzureDevOps synchronization for executionId {args.TmTestExecutionId}:{Environment.NewLine}{ex.ResponseContent}.");
            // Rethrown so the task is marked failed.
            throw;
        }
    }
}
