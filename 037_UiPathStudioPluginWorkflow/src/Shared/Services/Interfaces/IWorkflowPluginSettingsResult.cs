/*
 * Receiver that accepts a WorkflowPluginSettings result through SetValue.
 */
namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    public interface IWorkflowPluginSettingsResult
    {
        void SetValue(WorkflowPluginSettings result);
    }
}
