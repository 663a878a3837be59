using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Synchronization;
using UiPath.TestManagementHub.Orchestrator.BackgroundServices;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Model;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Orchestrator.Domain;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl;

/// <summary>
/// Registers the test set and test set execution sync jobs at startup, each at most once per
/// correlation id. Failures are logged and sent to telemetry, and are never rethrown.
/// </summary>
public class OrchestratorTasksInitializer : IBackgroundTaskInitializer
{
    private readonly IUnitOfWorkProvider _unitOfWorkProvider;
    private readonly IBackgroundTaskService<OrchestratorBackgroundTask> _taskService;
    private readonly ISynchronizerFactory _synchronizerFactory;
    private readonly ILogger<OrchestratorTasksInitializer> _logger;

    private readonly OrchestratorConfiguration _configuration;
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public OrchestratorTasksInitializer(
        IUnitOfWorkProvider unitOfWorkProvider,
        IBackgroundTaskService<OrchestratorBackgroundTask> taskService,
        ISynchronizerFactory synchronizerFactory,
        ILogger<OrchestratorTasksInitializer> logger,
        IOptions<OrchestratorConfiguration> configuration,
        IServiceScopeFactory serviceScopeFactory)
    {
        _unitOfWorkProvider = unitOfWorkProvider;
        _taskService = taskService;
        _synchronizerFactory = synchronizerFactory;
        _logger = logger;
        // A null options object leaves this null. The enqueue call then throws inside the try,
        // where the error is logged and reported.
        _configuration = configuration?.Value;
        _serviceScopeFactory = serviceScopeFactory;
    }

    public async Task InitializeAsync(CancellationToken ct)
    {
        using var uow = _unitOfWorkProvider.Create();
        var sync = _synchronizerFactory.GetSynchronizer(nameof(OrchestratorTasksInitializer));

        _logger.LogInformation("Start TMH Orchestrator initializing");
        Exception exception = null;
        Exception unexpectedError = null;
        // Telemetry comes from its own scope, which stays open until the method returns so the
        // failure report below can still use it.
        using var scope = _serviceScopeFactory.CreateScope();
        var tmhTelemetry = scope.ServiceProvider.GetRequiredService<ITmhTelemetry>();
        try
        {
            await sync.LockAsync(CreateTaskIfNotExists, ct: ct);
            // This is reached only when both enqueue calls returned without throwing. Otherwise
            // the catch aborts the unit of work.
            await uow.CompleteAsync(ct);

            _logger.LogInformation("Finish TMH initializing");
        }
        catch (Exception e)
        {
            exception = e;
            _logger.LogError(e, "Unexpected error during Orchestrator initializing");
        }
        finally
        {
            // Disposal errors are caught separately so they neither escape nor overwrite the error
            // captured above.
            try
            {
                uow.Dispose();
            }
            catch (Exception unexpectedException)
            {
                _logger.LogError(unexpectedException, "Unexpected error during initializing");
                unexpectedError = unexpectedException;
            }
        }

        if (exception != null || unexpectedError != null)
        {
            // When both steps failed, the initialization error is reported and the disposal error
            // is only logged.
            tmhTelemetry.TrackException(exception ?? unexpectedError);
        }
    }

    private async Task CreateTaskIfNotExists<THandler>(Guid associatedCorrelationId, object args, CancellationToken ct = default)
        where THandler : class, IBackgroundTaskHandler
    {
        // Each job is checked on its own correlation id, so an existing test sets job does not
        // stop the executions job from being created.
        var taskStatus = await _taskService.GetTaskCountByCorrelationIdAsync(associatedCorrelationId, ct);

        // If there is at least a task with the same associated correlation id in the scheduler, don't do anything
        if (!taskStatus.HasNoTasks())
        {
            return;
        }

        // When there is no task in the scheduler, create a new one
        await _taskService.EnqueueAsync<THandler>(
            args,
            new BackgroundTaskOptions
            {
                CorrelationId = associatedCorrelationId,
                MaxRetries = _configuration.PollingMaxRetries,
                Timeout = TimeSpan.FromSeconds(_configuration.PollingTimeoutInSeconds)
            },
            ct);
    }

    /// <summary>
    /// These GUIDs are used to generate correlation IDs for the tasks.
    /// Feel free to generate new ones if required for new sync services, using https://www.uuidgenerator.net/
    /// DON'T modify the below GUIDs as they are used to sync the tasks that were enqueued by services with a previous code version
    /// DON'T use the same GUID for more than one task
    /// </summary>
    private static readonly Guid _testSetsSyncCorrelationId = new("BD12BD10-2D9F-439C-8995-7582CEA85D42");
    private static readonly Guid _testSetExecutionsSyncCorrelationId = new("08A7E698-A9C0-4E72-B055-C04EBCD6E48D");

    /// <summary>
    /// Enqueue a new job if it doesn't already exist. <br/>
    /// Background jobs were assigned a correlated id and, in the case of a service restart, and the background job was still not picked up, 
    /// a duplication would appear. <br/>
    /// </summary>
    private async Task CreateTaskIfNotExists(CancellationToken ct = default)
    {
        await CreateTaskIfNotExists<TestSetsSyncService>(_testSetsSyncCorrelationId, new TestSetsSyncArgs(), ct);
        await CreateTaskIfNotExists<TestSetExecutionsSyncService>(_testSetExecutionsSyncCorrelationId, new TestSetExecutionsSyncArgs(), ct);
    }
}
