using System.Collections.Generic;
using UiPath.Project.ProjectData;

namespace UiPath.Project
{
    /// <summary>
    /// A workflow project as its services see it: here, the entities stores its project file lists and the
    /// arguments it records.
    /// </summary>
    public interface IWorkflowProject
    {
        string Name { get; set; }

        string Description { get; set; }

        /// <summary>The project is a template that new projects are made from.</summary>
        bool IsTemplate { get; set; }

        /// <summary>The workflows that the project file names as entry points.</summary>
        List<EntryPoint> EntryPoints { get; }

        /// <summary>The path the project was read from.</summary>
        string FilePath { get; }

        /// <summary>The folder that holds the project file.</summary>
        string ProjectDirectory { get; }

        IReadOnlyCollection<ProjectEntitiesStoreData> EntitiesStores { get; }

        /// <summary>
        /// The main workflow's arguments as the project file records them; null when it records none.
        /// </summary>
        ProjectArguments Arguments { get; set; }

        /// <summary>The main workflow, relative to the project folder.</summary>
        string Main { get; set; }

        /// <summary>The global exception handler workflow, relative to the project folder; null when there is none.</summary>
        string ExceptionHandlerWorkflow { get; set; }

        OutputType OutputType { get; }

        ExpressionLanguage ExpressionLanguage { get; }

        UiPath.Shared.TargetFramework TargetFramework { get; }

        ProjectProfile ProjectProfile { get; }

        RuntimeOptions RuntimeOptions { get; }

        DesignOptions DesignOptions { get; }

        TemplateProjectData TemplateProjectData { get; }

        PublishData PublishData { get; }

        /// <summary>The packages that the project depends on: their ids and version ranges.</summary>
        Dictionary<string, string> Dependencies { get; }

        List<ProjectWebServiceData> WebServices { get; }

        /// <summary>The folder the project is built into to run.</summary>
        string ExecutionInstallDirectory { get; }

        /// <summary>
        /// Adds the store, or replaces the one with the same service document.
        /// </summary>
        void AddEntitiesStore(ProjectEntitiesStoreData store);

        /// <summary>
        /// Removes the store of the service document and returns it; null when there is none.
        /// </summary>
        ProjectEntitiesStoreData RemoveEntitiesStore(string serviceDocument);
    }
}

namespace UiPath.Project
{
    public static class WorkflowProjectPathExtensions
    {
        extension(IWorkflowProject project)
        {
            /// <summary>The main workflow's full path (under the project folder); null when the project names none.</summary>
            public string MainPath => string.IsNullOrEmpty(project.Main) || project.ProjectDirectory == null
                ? null
                : System.IO.Path.Combine(project.ProjectDirectory, project.Main);
        }
    }
}
