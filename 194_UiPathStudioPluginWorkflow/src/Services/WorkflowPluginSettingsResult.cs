/*
 * Holds a WorkflowPluginSettings value: SetValue stores it and Value returns it, null until
 * SetValue is first called.
 */
namespace UiPath.Studio.Plugin.Workflow.Services
{
    using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

    internal class WorkflowPluginSettingsResult : MarshalByRefServiceBase, IWorkflowPluginSettingsResult
    {
        public void SetValue(UiPath.Studio.Plugin.Workflow.WorkflowPluginSettings result)
        {
            this.Value = result;
        }

        public UiPath.Studio.Plugin.Workflow.WorkflowPluginSettings Value { get; private set; }
    }
}
