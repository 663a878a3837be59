using UiPath.Project;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Contracts.Project
{
    /// <summary>
    /// A workflow project opened in the studio, with the project file it reads.
    /// </summary>
    public interface IWorkflowProjectModel : IProject
    {
        IWorkflowProject InternalProject { get; }

        UiPath.Project.ProjectData.OutputType OutputType { get; }

        ExpressionLanguage ExpressionLanguage { get; }
    }
}
