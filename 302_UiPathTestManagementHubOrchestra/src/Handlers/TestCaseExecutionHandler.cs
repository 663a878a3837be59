/*
 * Processes test case execution lifecycle events (created, started, finished) and writes them into
 * test management records. Each handler opens its own DI scope and takes the execution sync
 * context from the operation context. It then resolves the test case by automation id and the test
 * set execution by batch execution key. Lookups, including null results, are cached in that shared
 * sync context. An event is dropped when either record is missing, the project is deleted, or
 * reconciliation already covers the test set execution. Finished events either trigger an
 * orchestrator data sync or update status and start change impact analysis, then push a SignalR
 * notification.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.ImpactAnalysis.Abstractions;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.Orchestrator.Extensions;
using UiPath.TestManagementHub.Orchestrator.Services;
using UiPath.TestManagementHub.Orchestrator.Services.Impl;
using UiPath.TestManagementHub.SignalR.Abstractions.SignalREvents;
using UiPath.TestManagementHub.SignalR.EventHandlers;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.Orchestrator.Handlers
{
    /// <summary>
    /// Subscribes to the three execution events through the service bus passed to the base class,
    /// handling each message in its own service scope.
    /// </summary>
    public class TestCaseExecutionHandler : BaseEventHandler, ISubscriberRegistrar,
        IHandle<TestCaseExecutionCreated>,
        IHandle<TestCaseExecutionStarted>,
        IHandle<TestCaseExecutionFinished>

    {
        private readonly ILogger<TestCaseExecutionHandler> _logger;
        /// <summary>
        /// A new scope is created per message, so scoped services such as facades and the operation
        /// context are resolved fresh for each event and disposed when the handler returns.
        /// </summary>
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly ISignalREventHandler _signalREventHandler;

        public TestCaseExecutionHandler(ILogger<TestCaseExecutionHandler> logger, IServiceScopeFactory serviceScopeFactory, ISimpleServiceBus simpleServiceBus, ISignalREventHandler signalREventHandler) : base(simpleServiceBus)
        {
            _logger = logger;
            _serviceScopeFactory = serviceScopeFactory;
            _signalREventHandler = signalREventHandler;
        }

        /// <summary>
        /// Ensures a test case execution record exists for a newly created execution. It resolves
        /// the parent test execution first, and returns early without writing anything when lookups
        /// fail or reconciliation covers the set.
        /// </summary>
        public async Task Handle(TestCaseExecutionCreated message)
        {
            _logger.LogInformation($"Received {nameof(TestCaseExecutionCreated)} event: {message}");

            using var scope = _serviceScopeFactory.CreateScope();
            var serviceProvider = scope.ServiceProvider;
            var operationContext = serviceProvider.GetRequiredService<IOperationContextAccessor>().OperationContext;
            // The sync context carries the test case, project status and test set execution caches
            // that the lookup helpers below read and fill.
            var syncContext = operationContext.GetExecutionSyncContext();

            // A null in either tuple slot means the event cannot be mapped to an existing,
            // non-deleted test case or a known test set execution, so it is ignored.
            var (testCase, testSetExecution) = await GetTestCaseAndTestSetExecution(serviceProvider, syncContext, message.UniqueId, message.BatchExecutionKey);
            if (testCase == null || testSetExecution == null) return;

            var testExecutionFacade = scope.ServiceProvider.GetRequiredService<ITestExecutionFacade>();
            var reconciliationService = scope.ServiceProvider.GetRequiredService<IReconciliationService>();
            // Unlike the started and finished paths, this only checks reconciliation coverage and
            // not the job key's SynchronizationComplete flag.
            if (await reconciliationService.CoveredByReconciliation(testSetExecution.TestSetExecutionId)) return;

            // The parent test execution must exist before the case execution can reference its id,
            // so it is fetched or created first.
            var testExecutionId = await testExecutionFacade.GetOrCreateTestExecutionAsync(syncContext, testSetExecution, testCase.ProjectId);

            // Start and end times stay null because the execution has not run yet. AppVersion
            // keeps only major.minor: "23.10.4" becomes "23.10", while a null or unparsable string
            // such as "23" (Version needs at least two parts) yields null.
            CreateTestCaseExecution createTestSetExecution = new()
            {
                CorrelationId = message.CorrelationId,
                Status = message.Status,
                StartTime = null,
                EndTime = null,
                TestSetExecutionId = testSetExecution.Id,
                JobKey = message.JobKey,
                Info = message.Info,
                AppVersion = Version.TryParse(message.VersionNumber, out var version) ? $"{version.Major}.{version.Minor}" : null,
                VersionNumber = message.VersionNumber,
                DataVariationIdentifier = message.DataVariationIdentifier,
                UniqueId = message.UniqueId,
                TestCaseExecutionId = message.TestCaseExecutionId,
                ExecutionOrder = message.ExecutionOrder,
            };

            var testCaseExecutionFacade = scope.ServiceProvider.GetRequiredService<ITestCaseExecutionFacade>();
            await testCaseExecutionFacade.CreateTestCaseExecutionIfNotExistsAsync(createTestSetExecution, testCase.Id, testExecutionId, testSetExecution.Id, testCase.ProjectId);
        }

        /// <summary>
        /// Moves an execution into its started state. It first syncs changed automation metadata on
        /// the test case, then updates the execution status.
        /// </summary>
        public async Task Handle(TestCaseExecutionStarted message)
        {
            _logger.LogInformation($"Received {nameof(TestCaseExecutionStarted)} event: {message}");

            using var scope = _serviceScopeFactory.CreateScope();
            var serviceProvider = scope.ServiceProvider;
            var operationContext = serviceProvider.GetRequiredService<IOperationContextAccessor>().OperationContext;
            var syncContext = operationContext.GetExecutionSyncContext();

            var (testCase, testSetExecution) = await GetTestCaseAndTestSetExecution(serviceProvider, syncContext, message.UniqueId, message.BatchExecutionKey);
            // ShouldProcessTestCaseExecutionEvent returns false whenever either value is null, so
            // testCase and testSetExecution are non-null past this line.
            if (await ShouldProcessTestCaseExecutionEvent(scope, testCase, testSetExecution, message.JobKey) == false) return;

            // When the automation name or package differs from what is stored, the test case is
            // updated. Its cache entry is then evicted, so later lookups in the same sync context
            // reload the changed record instead of the stale one.
            if (testCase.HasAutomationDataChanged(message.TestCaseName, message.PackageIdentifier))
            {
                var testCaseFacade = serviceProvider.GetRequiredService<ITestCaseFacade>();
                await testCaseFacade.UpdateTestCaseAutomationAsync(testCase.Id, message.TestCaseName, message.PackageIdentifier);

                if (testCase.AutomationId != null)
                    syncContext.TestCaseCache.Remove(testCase.AutomationId!.Value);
            }

            var testCaseExecutionFacade = serviceProvider.GetRequiredService<ITestCaseExecutionFacade>();
            var testExecutionFacade = serviceProvider.GetRequiredService<ITestExecutionFacade>();

            // Resolves the test execution id required by the status update, creating the test
            // execution if it does not exist yet.
            var testExecutionId = await testExecutionFacade.GetOrCreateTestExecutionAsync(syncContext, testSetExecution, testCase.ProjectId);
            var updateTestCaseExecutionStatus = new UpdateTestCaseExecutionStatus()
            {
                CorrelationId = message.CorrelationId,
                TestCaseExecutionId = message.TestCaseExecutionId,
                Status = message.Status,
                StartTime = message.StartTime,
                EndTime = message.EndTime,
                Info = message.Info,
                JobKey = message.JobKey,
                UniqueId = message.UniqueId,
                ExecutionOrder = message.ExecutionOrder,
            };

            await testCaseExecutionFacade.UpdateTestCaseExecutionStatusAsync(updateTestCaseExecutionStatus, testCase.Id, testExecutionId);
        }

        /// <summary>
        /// Completes an execution. With data sync enabled it hands the work to the orchestrator
        /// data synchronization facade. Otherwise it updates status directly and starts SAP change
        /// impact analysis. Both paths end by notifying SignalR consumers.
        /// </summary>
        public async Task Handle(TestCaseExecutionFinished message)
        {
            _logger.LogInformation($"Received {nameof(TestCaseExecutionFinished)} event: {message}");

            using var scope = _serviceScopeFactory.CreateScope();
            var serviceProvider = scope.ServiceProvider;
            var operationContext = serviceProvider.GetRequiredService<IOperationContextAccessor>().OperationContext;
            var syncContext = operationContext.GetExecutionSyncContext();
            var featureFlagService = serviceProvider.GetRequiredService<IFeatureFlagService>();

            var (testCase, testSetExecution) = await GetTestCaseAndTestSetExecution(serviceProvider, syncContext, message.UniqueId, message.BatchExecutionKey);
            if (await ShouldProcessTestCaseExecutionEvent(scope, testCase, testSetExecution, message.JobKey) == false) return;

            var testCaseExecutionFacade = serviceProvider.GetRequiredService<ITestCaseExecutionFacade>();
            var testExecutionFacade = serviceProvider.GetRequiredService<ITestExecutionFacade>();

            var testExecutionId = await testExecutionFacade.GetOrCreateTestExecutionAsync(syncContext, testSetExecution, testCase.ProjectId);
            // The sync path needs the flag on and a status that is a named enum value. A numeric
            // status outside the enum falls through to the direct update branch.
            if (featureFlagService.IsEnabled(Feature.EnableOrchestratorDataSync) && Enum.IsDefined(message.Status))
            {
                // This is an exact runtime type comparison, so any DTO that is not exactly
                // TestSetExecutionWithFolderDto (including subclasses) is evicted from the cache
                // and fetched again from the test set execution service.
                if (testSetExecution.GetType() != typeof(TestSetExecutionWithFolderDto))
                {
                    syncContext.TestSetExecutionCache.Remove(message.BatchExecutionKey);
                    testSetExecution = await GetTestSetExecutionWithBatchExecutionKey(serviceProvider, syncContext, message.BatchExecutionKey);
                }

                var orchestratorDataSynchronizationFacade = scope.ServiceProvider.GetRequiredService<IOrchestratorDataSynchronizationFacade>();

                // The tenant id comes from the sync context, not from the message.
                await orchestratorDataSynchronizationFacade.TriggerSyncTestCaseExecutionDetailsAsync(testCase, message.TestCaseExecutionId, message.JobKey, testSetExecution, testExecutionId, syncContext.Tenant.Id);
            }
            else
            {
                // This uses the same field mapping as the started handler, so the finished status
                // and end time overwrite the stored execution.
                var updateTestCaseExecutionStatus = new UpdateTestCaseExecutionStatus()
                {
                    CorrelationId = message.CorrelationId,
                    TestCaseExecutionId = message.TestCaseExecutionId,
                    Status = message.Status,
                    StartTime = message.StartTime,
                    EndTime = message.EndTime,
                    Info = message.Info,
                    JobKey = message.JobKey,
                    UniqueId = message.UniqueId,
                    ExecutionOrder = message.ExecutionOrder
                };

                await testCaseExecutionFacade.UpdateTestCaseExecutionStatusAsync(updateTestCaseExecutionStatus, testCase.Id, testExecutionId);

                var changeImpactPayloadFinder = serviceProvider.GetRequiredService<IChangeImpactPayloadFinderService>();
                // Runs after the status update, keyed by project, test case, test set execution
                // and the case execution id from the message.
                await changeImpactPayloadFinder.StartSapChangeImpactAnalysisAsync(testCase.ProjectId, testCase.Id, testSetExecution.Id, message.TestCaseExecutionId);
            }

            // Sent on both branches with a fixed "Running" status for the whole test execution,
            // identified by the resolved test execution id.
            await _signalREventHandler.NotifyConsumersAsync(new TestExecutionStatusUpdateEvent
            {
                ExecutionId = testExecutionId.ToString(),
                Status = "Running",
            });
        }

        /// <summary>
        /// The test set execution is only looked up when a usable test case was found. A missing
        /// test case returns (null, null) without touching the test set execution cache.
        /// </summary>
        private async Task<(TestManagement.Abstractions.DTOs.TestCaseDto? testCase, TestSetExecutionDto? testSetExecution)> GetTestCaseAndTestSetExecution(IServiceProvider serviceProvider, OrchestratorExecutionSyncContext syncContext, Guid automationId, Guid batchExecutionkey)
        {
            var testCase = await GetTestCaseWithAutomationId(serviceProvider, syncContext, automationId);
            if (testCase is null) { return (null, null); }

            var testSetExecution = await GetTestSetExecutionWithBatchExecutionKey(serviceProvider, syncContext, batchExecutionkey);

            if (testSetExecution is null)
            {
                _logger.LogInformation($"Event {nameof(TestCaseExecutionFinished)} skipped because TestSetExecution with BatchExecutionKey {batchExecutionkey} wasn't found.");
            }

            return (testCase, testSetExecution);
        }

        /// <summary>
        /// A facade result of null is still stored in the cache, so TryGetValue succeeds later and
        /// an unknown automation id is not queried again within the same sync context. Deleted
        /// projects are also cached per project id, and their test cases are reported as null, the
        /// same as missing ones.
        /// </summary>
        private async Task<TestManagement.Abstractions.DTOs.TestCaseDto?> GetTestCaseWithAutomationId(IServiceProvider serviceProvider, OrchestratorExecutionSyncContext syncContext, Guid uniqueId)
        {
            if (!syncContext.TestCaseCache.TryGetValue(uniqueId, out var testCase))
            {
                var testCaseFacade = serviceProvider.GetRequiredService<ITestCaseFacade>();
                syncContext.TestCaseCache[uniqueId] = testCase = await testCaseFacade.GetByAutomationIdAsync(uniqueId);
            }

            if (testCase is null) { return null; }

            var projectId = testCase.ProjectId;
            if (!syncContext.ProjectStatusCache.TryGetValue(projectId, out var isProjectDeleted))
            {
                var projectStatusProvider = serviceProvider.GetRequiredService<IProjectStatusProvider>();
                syncContext.ProjectStatusCache[projectId] = isProjectDeleted = await projectStatusProvider.IsProjectDeleted(projectId);
            }

            return isProjectDeleted ? null : testCase;
        }

        /// <summary>
        /// Null results are cached here too. A batch key without a test set execution is not
        /// re-queried until its entry is removed, which the finished handler does before
        /// re-fetching.
        /// </summary>
        private async Task<TestSetExecutionDto?> GetTestSetExecutionWithBatchExecutionKey(IServiceProvider serviceProvider, OrchestratorExecutionSyncContext syncContext, Guid batchExecutionKey)
        {
            if (!syncContext.TestSetExecutionCache.TryGetValue(batchExecutionKey, out var testSetExecution))
            {
                var testSetExecutionService = serviceProvider.GetRequiredService<ITestSetExecutionService>();
                syncContext.TestSetExecutionCache[batchExecutionKey] = testSetExecution = await testSetExecutionService.GetByBatchExecutionKeyAsync(batchExecutionKey);
            }

            return testSetExecution;
        }

        /// <summary>
        /// The checks run in order, and the first failing one stops processing: missing records,
        /// reconciliation coverage, then an execution for the job key already marked
        /// SynchronizationComplete. A job key with no execution yet passes, because the
        /// null-conditional comparison is false.
        /// </summary>
        private static async Task<bool> ShouldProcessTestCaseExecutionEvent(IServiceScope scope, TestManagement.Abstractions.DTOs.TestCaseDto? testCase, TestSetExecutionDto? testSetExecution, Guid jobKey)
        {
            if (testCase is null || testSetExecution is null)
            {
                return false;
            }

            var reconciliationService = scope.ServiceProvider.GetRequiredService<IReconciliationService>();
            if (await reconciliationService.CoveredByReconciliation(testSetExecution.TestSetExecutionId))
            {
                return false;
            }

            var testCaseExecutionService = scope.ServiceProvider.GetRequiredService<ITestCaseExecutionService>();
            var testCaseExecution = await testCaseExecutionService.GetByJobKeyAsync(jobKey);
            if (testCaseExecution?.SynchronizationComplete == true)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Explicit interface implementations that forward to the StartSubscribing and
        /// StopSubscribing methods inherited from BaseEventHandler.
        /// </summary>
        void ISubscriberRegistrar.StartSubscribing() => StartSubscribing();
        void ISubscriberRegistrar.StopSubscribing() => StopSubscribing();
    }
}
