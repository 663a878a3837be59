using System.Threading.Tasks;
using Abp.Dependency;
using UiPath.Orchestrator.AutomationSolutions.Core.Dtos;
using UiPath.Orchestrator.AutomationSolutions.Core.Validators;

namespace UiPath.Orchestrator.Tasks.Solutions.Services.Uninstall
{
    /// <summary>
    /// An uninstall is valid only for a deployment instance that was recorded.
    /// </summary>
    public class UninstallTaskSolutionValidator : IActionValidator<UninstallSolutionArgs>, ITransientDependency
    {
        private readonly TaskSolutionDeploymentManager _deploymentManager;

        public UninstallTaskSolutionValidator(TaskSolutionDeploymentManager deploymentManager)
        {
            _deploymentManager = deploymentManager;
        }

        public async Task<ActionValidatorResponse> ValidateAsync(UninstallSolutionArgs validateParams)
        {
            var response = new ActionValidatorResponse { Success = true };
            if (await _deploymentManager.GetAsync(validateParams.DeploymentKey, validateParams.InstanceId) is null)
            {
                response.Success = false;
                response.AddError(new ServiceMessage { Message = $"No deployment {validateParams.DeploymentKey} of instance {validateParams.InstanceId}." });
            }

            return response;
        }
    }
}
