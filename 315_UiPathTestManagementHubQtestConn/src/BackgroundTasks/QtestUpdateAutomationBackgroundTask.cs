/*
 * Writes automation details onto a qTest test case as a background task. The handler loads the
 * connection named in the args and, if it exists, passes it to the client facade with the test
 * case id, automation id, test case name and project name. A missing connection is logged as a
 * warning and ends the task Ok. HTTP API errors from the facade are logged with the response body
 * and rethrown.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Qtest.Connector.Services;

namespace UiPath.TestManagementHub.Qtest.Connector.BackgroundTasks;

/// <summary>
/// Identifies the qTest test case by its integer id and the connection by its Guid; the automation
/// id may be null.
/// </summary>
public class QtestUpdateAutomationBackgroundTaskArgs
{
    public int TestCaseQtestId { get; set; }
    public Guid ConnectionId { get; set; }
    public Guid? AutomationId { get; set; }
    public string AutomationTestCaseName { get; set; }
    public string AutomationProjectName { get; set; }
}

[BackgroundTaskHandler(HandlerName)]
public class QtestUpdateAutomationBackgroundTaskHandler : IBackgroundTaskHandler<QtestUpdateAutomationBackgroundTaskArgs, QtestBackgroundTask>
{
    /// <summary>
    /// Same value as the class name, used by the BackgroundTaskHandler attribute.
    /// </summary>
    public const string HandlerName = nameof(QtestUpdateAutomationBackgroundTaskHandler);

    private readonly ILogger<QtestUpdateAutomationBackgroundTaskHandler> _logger;
    private readonly IQtestConnectionService _connectionService;
    private readonly IQtestClientFacade _qtestClientFacade;

    public QtestUpdateAutomationBackgroundTaskHandler(
        ILogger<QtestUpdateAutomationBackgroundTaskHandler> logger,
        IQtestConnectionService connectionService,
        IQtestClientFacade qtestClientFacade)
    {
        _logger = logger;
        _connectionService = connectionService;
        _qtestClientFacade = qtestClientFacade;
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(QtestUpdateAutomationBackgroundTaskArgs args, QtestBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        _logger.LogInformation($"Starting background task {nameof(QtestUpdateAutomationBackgroundTaskArgs)} with args: {args}");
        try
        {
            var connectionDto = await _connectionService.GetQtestConnectionAsync(args.ConnectionId);
            // With no such connection there is nothing to update, so the task reports Ok rather
            // than an error.
            if (connectionDto == null)
            {
                _logger.LogWarning($"Connection not found: {args.ConnectionId}");
                return BackgroundTaskResult.Ok;
            }

            await _qtestClientFacade.UpdateAutomationDetailsAsync(
                connectionDto,
                args.TestCaseQtestId,
                args.AutomationId,
                args.AutomationTestCaseName,
                args.AutomationProjectName);

            return BackgroundTaskResult.Ok;
        }
        catch (HttpClientApiException ex)
        {
            // Other exception types propagate without this log entry.
            _logger.LogError(ex, $"Error during Qtest automation data update for test case {args.TestCaseQtestId}:{Environment.NewLine}{ex.ResponseContent}.");
            throw;
        }
    }
}
