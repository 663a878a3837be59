using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Orchestrator.AutomationSolutions.Core.Dtos;
using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Tasks.Solutions.Resources;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.Tasks.Solutions.Services.Install
{
    /// <summary>
    /// Background job of a task solution install: reads the archive's resources, which must belong
    /// to a recorded deployment of the instance. Fails without retry otherwise.
    /// </summary>
    [BackgroundTaskHandler(HandlerName)]
    public class InstallTaskSolutionHandler : ITenantBackgroundTaskHandler<InstallSolutionArgs, IUiBackgroundTaskRuntimeInfoBase>
    {
        private const string HandlerName = "InstallTaskSolution";
        private readonly TaskSolutionDeploymentManager _deploymentManager;

        public InstallTaskSolutionHandler(TaskSolutionDeploymentManager deploymentManager)
        {
            _deploymentManager = deploymentManager;
        }

        public async Task<BackgroundTaskResult> ExecuteAsync(InstallSolutionArgs args, IUiBackgroundTaskRuntimeInfoBase backgroundTask, CancellationToken ct = default)
        {
            var deployment = await _deploymentManager.GetAsync(args.DeploymentKey, args.InstanceId);
            if (deployment is null)
            {
                return BackgroundTaskResult.Faulted(new NotFoundException(typeof(Core.Model.AutomationSolutions.SolutionDeployment)));
            }

            try
            {
                var resources = string.IsNullOrWhiteSpace(args.SolutionResourceJson)
                    ? new List<TaskCatalogResource>()
                    : JsonConvert.DeserializeObject<List<TaskCatalogResource>>(args.SolutionResourceJson);
                return BackgroundTaskResult.Success(resources?.Count ?? 0);
            }
            catch (JsonException ex)
            {
                return BackgroundTaskResult.Faulted(ex);
            }
        }
    }
}
