using System.Collections.Generic;
using UiPath.Project;
using UiPath.Project.ProjectData;

namespace UiPath.Studio.Plugin.Workflow.Shared.Interfaces
{
    /// <summary>
    /// Project properties that can be read without the full model.
    /// </summary>
    public interface IProjectWrapper
    {
        string ProjectPath { get; }
        OutputType OutputType { get; }
        ProjectProfile ProjectProfile { get; }
        ExpressionLanguage ExpressionLanguage { get; }
        bool ModernBehavior { get; }
        IReadOnlyCollection<ParentDependency> Dependencies { get; }

        string GetProjectPath();

        string GetProjectName();

        UiPath.Shared.TargetFramework GetTargetFramework();

        /// <summary>Whether the project declares global variables.</summary>
        bool HasGlobalVariables();

        /// <summary>Shows the project as busy (or not), with the message the busy indicator shows.</summary>
        void UpdateBusyState(ProjectBusyState busyState);
    }

    /// <summary>The project's busy state: whether it is busy, and whether and which message is shown.</summary>
    public class ProjectBusyState
    {
        public ProjectBusyState(bool isBusy, bool isBusyMessageVisible, string message)
        {
            IsBusy = isBusy;
            IsBusyMessageVisible = isBusyMessageVisible;
            Message = message;
        }

        public bool IsBusy { get; }

        public bool IsBusyMessageVisible { get; }

        public string Message { get; }
    }
}
