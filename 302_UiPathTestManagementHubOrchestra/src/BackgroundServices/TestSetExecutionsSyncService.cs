/*
 * Polls Orchestrator for one tenant's test set executions each time the scheduler runs this
 * handler. ExecuteAsync defers to the base class's OnExecuteCallbackAsync, which this class
 * supplies with the locked polling call through PollTenantDataAsync, and it reports Ok once that
 * call returns.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.TestManagementHub.Orchestrator.Services;
using UiPath.TestManagementHub.WebApiCommon.Maintenance;

namespace UiPath.TestManagementHub.Orchestrator.BackgroundServices
{
    /// <summary>
    /// Carries no data, because the handler needs nothing beyond the background task.
    /// </summary>
    public class TestSetExecutionsSyncArgs
    {
    }

    [BackgroundTaskHandler(HandlerName)]
    public class TestSetExecutionsSyncService : BaseTenantPollingSyncService<TestSetExecutionsSyncService>, IBackgroundTaskHandler<TestSetExecutionsSyncArgs, OrchestratorBackgroundTask>
    {
        /// <summary>
        /// Declared with new so that it hides the base class's HandlerName; the attribute registers
        /// the handler under this value.
        /// </summary>
        public new const string HandlerName = "OrchestratorTestSetExecutionsPolling";

        public TestSetExecutionsSyncService(ILogger<TestSetExecutionsSyncService> logger, IServiceScopeFactory serviceScopeFactory, IMaintenanceStateCache maintenanceStateCache, IOptions<PlatformConfiguration> platformConfiguration) : base(logger, serviceScopeFactory, maintenanceStateCache, platformConfiguration)
        {
        }

        public async Task<BackgroundTaskResult> ExecuteAsync(TestSetExecutionsSyncArgs args, OrchestratorBackgroundTask backgroundTask, CancellationToken ct = default)
        {
            // Any exception from the callback propagates, and Ok is returned only after the
            // callback completes.
            await OnExecuteCallbackAsync(ct);
            return BackgroundTaskResult.Ok;
        }


        protected override async Task PollTenantDataAsync(IOrchestratorFacade orchestratorFacade)
            => await orchestratorFacade.PollTestSetExecutionsLockedAsync();
    }
}
