using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Shared.ExpressionEditor.Models
{
    /// <summary>
    /// What the project process's settings wrapper asks of the shell.
    /// </summary>
    public interface ISettingsServiceWrapperShellEndpoint
    {
        Task<Void> OnExpressionEditorClosing(ExpressionEditorEventArgs e);

        Task<WorkflowPluginSettings> OnWorkflowPluginSettingsRequested();

        Task<ActivitiesManagerSettings> OnActivitiesManagerSettingsRequested();

        Task<Void> OnWorkflowPluginSettingsSaveRequested(SerializableWorkflowPluginSettingsSaveRequest e);
    }
}
