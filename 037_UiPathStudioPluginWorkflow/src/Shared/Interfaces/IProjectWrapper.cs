using System.Collections.Generic;
using System.Threading.Tasks;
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

        /// <summary>Raised when the project's packages (its dependencies) changed.</summary>
        event System.EventHandler ProjectDependenciesChanged;

        string GetProjectPath();

        string GetProjectName();

        UiPath.Shared.TargetFramework GetTargetFramework();

        /// <summary>Whether the project declares global variables.</summary>
        bool HasGlobalVariables();

        /// <summary>Shows the project as busy (or not), with the message the busy indicator shows.</summary>
        void UpdateBusyState(ProjectBusyState busyState);

        /// <summary>The project's id (the project file's project id).</summary>
        string GetProjectId();

        OutputType GetOutputType();

        ExpressionLanguage GetExpressionLanguage();

        bool GetModernBehavior();

        /// <summary>The folder that the project's packages are installed in for execution.</summary>
        string GetExecutionInstallDirectory();

        /// <summary>The paths of all the project's files.</summary>
        Task<IEnumerable<string>> GetAllProjectFiles();

        /// <summary>The paths of the project's entry point workflows.</summary>
        Task<IReadOnlyList<string>> GetEntryPointWorkflows();

        /// <summary>The paths of the assemblies that the project references.</summary>
        Task<IReadOnlyList<string>> GetReferencedAssemblies();
    }

    /// <summary>The project's busy state: whether it is busy, and whether and which message is shown.</summary>
    public class ProjectBusyState
    {
        public ProjectBusyState(bool isBusy, bool isBusyMessageVisible, string message)
        {
            IsBusy = isBusy;
            IsBusyMessageVisible = isBusyMessageVisible;
            BusyMessage = message;
        }

        public bool IsBusy { get; }

        public bool IsBusyMessageVisible { get; }

        public string BusyMessage { get; }
    }
}
