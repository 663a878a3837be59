using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.AutomationSolutions.Core.Dtos;
using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.Tasks.Solutions.Services.Uninstall
{
    /// <summary>
    /// Background job of a task solution uninstall: removes the instance's recorded deployment.
    /// </summary>
    [BackgroundTaskHandler(HandlerName)]
    public class UninstallTaskSolutionHandler : ITenantBackgroundTaskHandler<UninstallSolutionArgs, IUiBackgroundTaskRuntimeInfoBase>
    {
        private const string HandlerName = "UninstallTaskSolution";
        private readonly TaskSolutionDeploymentManager _deploymentManager;

        public UninstallTaskSolutionHandler(TaskSolutionDeploymentManager deploymentManager)
        {
            _deploymentManager = deploymentManager;
        }

        public async Task<BackgroundTaskResult> ExecuteAsync(UninstallSolutionArgs args, IUiBackgroundTaskRuntimeInfoBase backgroundTask, CancellationToken ct = default)
        {
            await _deploymentManager.RemoveAsync(args.DeploymentKey, args.InstanceId);
            return BackgroundTaskResult.Ok;
        }
    }
}
