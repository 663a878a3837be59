using System;
using UiPath.Shared;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// The project open in the studio, and what happens to it.
    /// </summary>
    public interface IProjectService
    {
        /// <summary>
        /// The open project; null while none is open.
        /// </summary>
        IProject CurrentProject { get; }

        /// <summary>
        /// Raised once an opened project is fully loaded.
        /// </summary>
        event EventHandler ProjectOpenSecondStageCompleted;

        event EventHandler DependenciesChanged;

        /// <summary>
        /// Raised, and awaited, before a project file is opened.
        /// </summary>
        event AsyncEventHandler<FileInfoArgs> ProjectOpening;
    }
}
