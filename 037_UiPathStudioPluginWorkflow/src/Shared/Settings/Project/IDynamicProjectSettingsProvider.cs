using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;

namespace UiPath.Studio.Plugin.Workflow.Shared.Settings.Project
{
    /// <summary>
    /// Adds a project kind's entries to the project settings page when a project of that kind opens.
    /// </summary>
    public interface IDynamicProjectSettingsProvider
    {
        void RegisterSettings(WorkflowProjectModel workflowProjectModel);
    }
}
