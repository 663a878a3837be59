/*
 * Runs the synchronisation of one test execution to qTest as a background task. The args are
 * mapped to a sync command, stamped with the task's correlation id and passed to the test
 * execution facade. A normal return reports Ok, while HTTP API errors are logged with the response
 * body and rethrown so the task fails.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Qtest.Connector.Services;

namespace UiPath.TestManagementHub.Qtest.Connector.BackgroundTasks;

public class QtestOrchestratorBackgroundTaskArgs
{
    public Guid TmProjectId { get; set; }
    public Guid TmTestExecutionId { get; set; }
}

[BackgroundTaskHandler(HandlerName)]
public class QtestOrchestratorBackgroundTaskHandler : IBackgroundTaskHandler<QtestOrchestratorBackgroundTaskArgs, QtestBackgroundTask>
{
    /// <summary>
    /// Equals the class name and is the name given to the BackgroundTaskHandler attribute.
    /// </summary>
    public const string HandlerName = nameof(QtestOrchestratorBackgroundTaskHandler);

    private readonly ILogger<QtestOrchestratorBackgroundTaskHandler> _logger;
    private readonly IMapper _mapper;
    private readonly IQtestTestExecutionFacade _testExecutionFacade;

    public QtestOrchestratorBackgroundTaskHandler(
        ILogger<QtestOrchestratorBackgroundTaskHandler> logger,
        IMapper mapper,
        IQtestTestExecutionFacade testExecutionFacade)
    {
        _logger = logger;
        _mapper = mapper;
        _testExecutionFacade = testExecutionFacade;
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(QtestOrchestratorBackgroundTaskArgs args, QtestBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        _logger.LogInformation($"Starting background task {nameof(QtestOrchestratorBackgroundTaskArgs)} with args: {args}");
        try
        {
            var syncExecutions = _mapper.Map<SyncQtestTestExecution>(args);
            // Requires a correlation id on the task; Value throws when it is null.
            syncExecutions.CorrelationId = backgroundTask.CorrelationId.Value;
            await _testExecutionFacade.SynchronizeTestExecutionAsync(syncExecutions);
            return BackgroundTaskResult.Ok;
        }
        catch (HttpClientApiException ex)
        {
            // Only HttpClientApiException is caught here; any other exception leaves the method
            // without this log entry.
            _logger.LogError(ex, $"Error during Qtest synchronization for executionId {args.TmTestExecutionId}:{Environment.NewLine}{ex.ResponseContent}.");
            throw;
        }
    }
}
