using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services
{
    /// <summary>
    /// The shell's view of the trigger service in the project process: whether a workflow can be
    /// set as the project's main workflow.
    /// </summary>
    public interface ITriggerServiceProxy
    {
        Task<bool> CanBeSetAsMain(string mainWorkflowFilePath, string workflowFilePath);
    }
}
