using System;
using System.Threading;
using System.Threading.Tasks;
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

        /// <summary>Raised, and awaited, when a project file could not be opened.</summary>
        event AsyncEventHandler<UiPath.Studio.Contracts.OperationFailedArgs<System.IO.Abstractions.FileInfoBase>> ProjectOpenFailed;

        /// <summary>Adds a factory of projects (a plug-in's kind of project that the service can create and open).</summary>
        void RegisterFactory(object projectFactory);

        /// <summary>
        /// Raised before the open project is changed in place (e.g. a new version is taken); ProjectUpdated follows.
        /// </summary>
        event EventHandler<ProjectEventArgs> ProjectUpdating;

        event EventHandler<ProjectEventArgs> ProjectUpdated;

        event EventHandler<ProjectEventArgs> ProjectClosed;

        /// <summary>Raised, and awaited, before the open project is closed.</summary>
        event AsyncEventHandler<ProjectEventArgs> ProjectClosing;

        /// <summary>Raised when an edit of the open project was refused.</summary>
        event EventHandler<ProjectEditDeniedEventArgs> ProjectEditDenied;

        /// <summary>Whether the open project's files of the scope may be edited now.</summary>
        bool CanEditProject(EditProjectScopes scope = EditProjectScopes.All);

        /// <summary>Writes the project's file; the options are the saving caller's own, null for none.</summary>
        Task SaveAsync(IProject project, object options = null);

        /// <summary>Reads the open project again from its files.</summary>
        Task ReloadCurrentProject(bool force);

        /// <summary>Asks the project's items for their badges again.</summary>
        Task RefreshBadgesAsync(CancellationToken cancellationToken);

        /// <summary>Creates a project from the template (in its destination) through the registered project factories.</summary>
        Task<IProject> CreateNewAsync(IProjectTemplate template);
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
