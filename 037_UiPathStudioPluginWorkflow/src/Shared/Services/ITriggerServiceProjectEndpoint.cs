/*
 * Contract for an asynchronous check of whether a workflow file can be set as main, given the
 * current main workflow's path.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services
{
    public interface ITriggerServiceProjectEndpoint
    {
        Task<bool> CanBeSetAsMain(string mainWorkflowFilePath, string workflowFilePath);
    }
}
