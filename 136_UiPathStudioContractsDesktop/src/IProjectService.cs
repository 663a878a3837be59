using System;
using UiPath.Shared;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// The project open in the studio, and what happens to it.
    /// </summary>
    public interface IProjectService : UiPath.Studio.Contracts.FileSystem.IServiceRepository
    {
        /// <summary>The project file in the directory, null when it holds none.</summary>
        string LookupProjectFile(string directory);

        /// <summary>Raised after an operation on the project's items (such as a commit) has run.</summary>
        event EventHandler<EventArgs> OperationExecuted;

        /// <summary>
        /// The open project; null while none is open.
        /// </summary>
        IProject CurrentProject { get; }

        /// <summary>The project node of the document's file; null when the project has none.</summary>
        IProjectItem GetProjectItemForDocument(IDocument document);

        /// <summary>
        /// Raised once an opened project is fully loaded.
        /// </summary>
        event EventHandler ProjectOpenSecondStageCompleted;

        event EventHandler DependenciesChanged;

        /// <summary>
        /// Raised, and awaited, before a project file is opened.
        /// </summary>
        event AsyncEventHandler<FileInfoArgs> ProjectOpening;

        event EventHandler<ProjectEventArgs> ProjectOpened;

        /// <summary>
        /// Raised before the open project is changed in place (e.g. a new version is taken); ProjectUpdated follows.
        /// </summary>
        event EventHandler<ProjectEventArgs> ProjectUpdating;

        event EventHandler<ProjectEventArgs> ProjectUpdated;

        event EventHandler<ProjectEventArgs> ProjectClosed;
    }

    public class ProjectEventArgs : EventArgs
    {
        public ProjectEventArgs(IProject project)
        {
            Project = project;
        }

        public IProject Project { get; }
    }
}
