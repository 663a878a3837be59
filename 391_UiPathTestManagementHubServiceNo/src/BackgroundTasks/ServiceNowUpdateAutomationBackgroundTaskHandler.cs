using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.ServiceNow.Api;
using UiPath.TestManagementHub.ServiceNow.Connector.Services;

namespace UiPath.TestManagementHub.ServiceNow.Connector.BackgroundTasks;

/// <summary>
/// Writes a hub test case's automation, queued by ServiceNowTestCaseHandler, onto the linked
/// ServiceNow test case.
/// </summary>
public class ServiceNowUpdateAutomationBackgroundTaskHandler : IBackgroundTaskHandler<ServiceNowUpdateAutomationBackgroundTaskArgs, ServiceNowBackgroundTask>
{
    private readonly ILogger<ServiceNowUpdateAutomationBackgroundTaskHandler> _logger;
    private readonly IServiceNowConnectionService _connectionService;
    private readonly IServiceNowConfigurationService _configurationService;
    private readonly IServiceNowApiClientFactory _clientFactory;

    public ServiceNowUpdateAutomationBackgroundTaskHandler(
        ILogger<ServiceNowUpdateAutomationBackgroundTaskHandler> logger,
        IServiceNowConnectionService connectionService,
        IServiceNowConfigurationService configurationService,
        IServiceNowApiClientFactory clientFactory)
    {
        _logger = logger;
        _connectionService = connectionService;
        _configurationService = configurationService;
        _clientFactory = clientFactory;
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(ServiceNowUpdateAutomationBackgroundTaskArgs args, ServiceNowBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        _logger.LogInformation($"Starting background task {nameof(ServiceNowUpdateAutomationBackgroundTaskArgs)} with args: {args}");

        ServiceNowConnectionDto connection;
        try
        {
            connection = await _connectionService.GetByIdAsync(args.ConnectionId);
        }
        catch (CustomNotFoundException)
        {
            // A connection deleted since the task was queued ends the task, so it is not retried.
            _logger.LogWarning($"Connection not found: {args.ConnectionId}");
            return BackgroundTaskResult.Ok;
        }

        try
        {
            var password = await _configurationService.DecryptPasswordAsync(connection.Password);
            var client = _clientFactory.CreateApiClient(connection.ServerUrl, connection.UserName, password);
            await client.UpdateTestCaseAutomationAsync(args.TestCaseSysId, args.AutomationId, args.AutomationProjectName, args.AutomationTestCaseName);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, $"Something went wrong with ServiceNow connection to {connection.ServerUrl} - connection {connection.Id}");
            // Rethrown after logging so the task is marked failed.
            throw;
        }
        return BackgroundTaskResult.Ok;
    }
}
