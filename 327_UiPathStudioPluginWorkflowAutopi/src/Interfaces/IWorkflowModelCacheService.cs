/*
 * Contract for asynchronously getting the workflow model of the workflow at a given path.
 */
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Interfaces
{
    public interface IWorkflowModelCacheService
    {
        Task<WorkflowModelDto> GetWorkflowModelsAsync(string workflowPath);
    }
}
