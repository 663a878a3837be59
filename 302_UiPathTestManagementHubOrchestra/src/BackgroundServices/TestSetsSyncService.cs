/*
 * Polls Orchestrator for one tenant's test sets whenever the scheduler runs this handler.
 * ExecuteAsync defers to the base class's OnExecuteCallbackAsync, which this class supplies with
 * the locked polling call through PollTenantDataAsync. It reports Ok after that call returns, and
 * exceptions propagate.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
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
    /// Empty, because polling needs nothing beyond the background task.
    /// </summary>
    public class TestSetsSyncArgs
    {
    }

    [BackgroundTaskHandler(HandlerName)]
    public class TestSetsSyncService : BaseTenantPollingSyncService<TestSetsSyncService>, IBackgroundTaskHandler<TestSetsSyncArgs, OrchestratorBackgroundTask>
    {
        /// <summary>
        /// Declared with new so that it hides the base class's HandlerName; the attribute registers
        /// the handler under this value.
        /// </summary>
        public new const string HandlerName = "OrchestratorTestSetsPolling";

        public TestSetsSyncService(ILogger<TestSetsSyncService> logger, IServiceScopeFactory serviceScopeFactory, IMaintenanceStateCache maintenanceStateCache, IOptions<BasicConfiguration> basicConfiguration, IOptions<PlatformConfiguration> platformConfiguration) : base(logger, serviceScopeFactory, maintenanceStateCache, platformConfiguration)
        {
        }

        public async Task<BackgroundTaskResult> ExecuteAsync(TestSetsSyncArgs args, OrchestratorBackgroundTask backgroundTask, CancellationToken ct = default)
        {
            await OnExecuteCallbackAsync(ct);
            return BackgroundTaskResult.Ok;
        }


        protected override async Task PollTenantDataAsync(IOrchestratorFacade orchestratorFacade)
            => await orchestratorFacade.PollTestSetsLockedAsync();
    }
}
