using System;
using System.Collections.Generic;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    /// <summary>
    /// Workflow-specific project data. It hides the base OutputType and ExpressionLanguage with
    /// workflow-typed versions.
    /// </summary>
    public interface IWorkflowProjectModel : IProject, Contracts.Project.IWorkflowProjectModel
    {
        IProjectItem ExceptionHandlerWorkflow { get; }

        void SetExceptionHandler(string location);

        new OutputType OutputType { get; }

        new ExpressionLanguage ExpressionLanguage { get; }

        ProjectProfile ProjectProfile { get; }

        RuntimeOptions RuntimeOptions { get; }

        DesignOptions DesignOptions { get; }

        IWorkflowProject InternalProject { get; }

        HashSet<string> IgnoredFiles { get; }

        TemplateProjectData TemplateProjectData { get; }

        PublishData PublishData { get; }
        bool HasObjects { get; }

        /// <summary>The project's description, as the project file keeps it.</summary>
        new string Description { get; set; }

        /// <summary>Gives the project a new name (its display name).</summary>
        void Rename(string newName);

        /// <summary>The file's data in the project file, found by its path; null when it has none.</summary>
        ProjectFileInfo GetFileInfo(string path);

        /// <summary>Adds the file's data, replacing what the project file held for the same file.</summary>
        void AddFileInfo(ProjectFileInfo info);

        /// <summary>Takes the file's data out of the project file.</summary>
        void RemoveFileInfo(ProjectFileInfo info);

        /// <summary>The project's entities stores.</summary>
        IReadOnlyCollection<ProjectEntitiesStoreData> EntitiesStores { get; }

        void AddEntitiesStore(ProjectEntitiesStoreData store);
    }

    /// <summary>
    /// Adds the HasObjectsNeeded event, which supplies a bool answer on request.
    /// </summary>
    public interface IWorkflowProjectModelEvents : IWorkflowProjectModel
    {
        event Func<bool> HasObjectsNeeded;
    }
}
