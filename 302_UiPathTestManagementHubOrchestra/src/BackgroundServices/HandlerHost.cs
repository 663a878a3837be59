/*
 * Runs one background task that pushes a test set's latest data to the linked test set facade:
 * AutoMapper turns the task arguments into a TestSetUpdated event, which goes to UpdateTestSet.
 * Before any work, the handler returns Ok if cancellation was requested, if the task has no
 * tenant, or if the tenant-info service does not confirm the tenant. A duplicate-key exception
 * from the update returns Continue so the scheduler can run the task again. Any other exception
 * propagates to the caller.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.TestManagementHub.Orchestrator.Services;
using AutoMapper;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Orchestrator.BackgroundServices
{
    /// <summary>
    /// Payload this handler receives. ExecuteAsync maps it straight to TestSetUpdated, so the
    /// mapper needs a mapping from this type. LastModificationTime may be null.
    /// </summary>
    public class TestSetTestCaseAssignmentsSyncArgs
    {
        public long TestSetId { get; set; }
        public Guid TestSetKey { get; set; }
        public long FolderId { get; set; }
        public Guid FolderKey { get; set; }
        public DateTime? LastModificationTime { get; set; }
    }

    /// <summary>
    /// The attribute takes HandlerName, so the registered name and the constant cannot drift apart.
    /// </summary>
    [BackgroundTaskHandler(HandlerName)]
    public class TestSetsTestCaseAssignmentsTaskHandler : IBackgroundTaskHandler<TestSetTestCaseAssignmentsSyncArgs, OrchestratorBackgroundTask>
    {
        public const string HandlerName = "TestSetTestCaseAssignmentSyncServiceHandler";

        private readonly ILogger<TestSetsSyncService> _logger;
        private readonly IServiceProxy<ITenantInfoService> _tenantInfoService;
        private readonly ILinkedTestSetFacade _linkedTestSetFacade;
        private readonly IMapper _mapper;

        public TestSetsTestCaseAssignmentsTaskHandler(ILogger<TestSetsSyncService> logger, IServiceProxy<ITenantInfoService> tenantService, ILinkedTestSetFacade linkedTestSetFacade, IMapper mapper)
        {
            _logger = logger;
            _tenantInfoService = tenantService;
            _linkedTestSetFacade = linkedTestSetFacade;
            _mapper = mapper;
        }

        public async Task<BackgroundTaskResult> ExecuteAsync(TestSetTestCaseAssignmentsSyncArgs args, OrchestratorBackgroundTask backgroundTask, CancellationToken ct = default)
        {
            // A cancelled run reports Ok instead of an error result.
            if (ct.IsCancellationRequested)
            {
                return BackgroundTaskResult.Ok;
            }

            _logger.LogInformation($"Starting background task {nameof(TestSetTestCaseAssignmentsSyncArgs)} with args: {args}");

            // The null check short-circuits the remote existence call. A missing TenantId and an
            // unknown tenant both end the task with Ok.
            if (backgroundTask.TenantId == null || !await _tenantInfoService.Service.CheckTenantExistsAsync(backgroundTask.TenantId.Value))
            {
                _logger.LogInformation($"Stopping background task {nameof(TestSetTestCaseAssignmentsSyncArgs)} because of unknown tenant: {backgroundTask.TenantId}");
                return BackgroundTaskResult.Ok;
            }

            var eventData = _mapper.Map<TestSetUpdated>(args);
            // Keeps the scheduler task's correlation id when it has one, so the update can be
            // traced to that task. Otherwise each run generates a fresh Guid.
            eventData.CorrelationId = backgroundTask.CorrelationId ?? Guid.NewGuid();

            try 
            {
                await _linkedTestSetFacade.UpdateTestSet(eventData);
            }
            catch (Exception e) when (e.IsDuplicateKeyException())
            {
                _logger.LogInformation(e, $"Rescheduling task because of concurrency overlap when assigning TestCases to TestSet with Key {(eventData).TestSetKey}.");
                // Continue hands the task back to the scheduler for another run. As the log
                // message says, a duplicate key here means a concurrent writer assigned the same
                // test cases.
                return BackgroundTaskResult.Continue();
            }

            return BackgroundTaskResult.Ok;
        }
    }
}
