using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.AzureDevOps.Api;
using UiPath.TestManagementHub.AzureDevOps.Connector.Services;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.BackgroundTasks;

/// <summary>
/// Writes a test case's automation onto its Azure DevOps work item, as queued by
/// AzureDevOpsTestCaseHandler.
/// </summary>
public class AzureDevOpsUpdateAutomationBackgroundTaskHandler : IBackgroundTaskHandler<AzureDevOpsUpdateAutomationBackgroundTaskArgs, AzureDevOpsBackgroundTask>
{
    private readonly ILogger<AzureDevOpsUpdateAutomationBackgroundTaskHandler> _logger;
    private readonly IAzureDevOpsConnectionService _connectionService;
    private readonly IAzureDevOpsConfigurationService _configurationService;
    private readonly IAzureDevOpsApiClientFactory _clientFactory;

    public AzureDevOpsUpdateAutomationBackgroundTaskHandler(ILogger<AzureDevOpsUpdateAutomationBackgroundTaskHandler> logger,
        IAzureDevOpsConnectionService connectionService, IAzureDevOpsConfigurationService configurationService,
        IAzureDevOpsApiClientFactory clientFactory)
    {
        _logger = logger;
        _connectionService = connectionService;
        _configurationService = configurationService;
        _clientFactory = clientFactory;
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(AzureDevOpsUpdateAutomationBackgroundTaskArgs args,
        AzureDevOpsBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        _logger.LogInformation($"Starting background task {nameof(AzureDevOpsUpdateAutomationBackgroundTaskArgs)} for work item {args.TestCaseWorkItemId}");

        var connection = await _connectionService.GetByIdAsync(args.ConnectionId);
        // A connection deleted since the task was queued ends the task, with nothing to update.
        if (connection is null)
        {
            _logger.LogWarning($"Connection not found: {args.ConnectionId}");
            return BackgroundTaskResult.Ok;
        }

        var pat = await _configurationService.DecryptPatAsync(connection.PersonalAccessToken);
        var client = _clientFactory.CreateAzureDevOpsApiClient(connection.ServerUrl, connection.ProjectName, pat);

        try
        {
            await client.UpdateAutomationDetailsAsync(args.TestCaseWorkItemId, args.AutomationId?.ToString(),
                args.AutomationTestCaseName, args.AutomationProjectName);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, $"Updating the automation of work item {args.TestCaseWorkItemId} on {connection.ServerUrl} failed - connection {connection.Id}");
            // Rethrown so the task is marked failed.
            throw;
        }

        return BackgroundTaskResult.Ok;
    }
}
