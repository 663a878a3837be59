using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    /// <summary>
    /// Hands the loaded project (or null once it closes) to the project wrapper that the
    /// designer's domain reads.
    /// </summary>
    public interface IProjectWrapperProxy
    {
        void SetCurrentProject(IWorkflowProjectModel project);
    }
}
