using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// Main provider contract; it also exposes the info, containment and status contracts it
    /// inherits.
    /// </summary>
    public interface ISourceControlProvider : ISourceControlProviderInfo, IContainsItem, IItemStatus
    {
        event EventHandler<ProjectOperationEventArgs> ProjectUpdated;

        event EventHandler WorkingFolderSet;

        /// <summary>
        /// Occurs after the working folder is closed.
        /// </summary>
        event AsyncEventHandler<EventArgs> WorkingFolderClosed;

        /// <summary>
        /// Gets the current folder containing the prject opened
        /// </summary>
        string WorkingFolder { get; }

        /// <summary>
        /// Gets a value indicating whether any operation is being executed
        /// (no new operations can be launched until the current operation is finished)
        /// </summary>
        bool IsBusy { get; }

        /// <summary>
        /// Gets a value indicating whether the folder opened is the same as the repository root
        /// </summary>
        bool IsRepositoryRoot { get; }

        /// <summary>
        /// Gets a list containing the modified items
        /// </summary>
        Task<IEnumerable<IChange>> GetChangesAsync();

        /// <summary>
        /// Checks in the modifications done over the current project
        /// </summary>
        /// <param name="changedItems">The modified items which are to be checked in</param>
        /// <param name="commitMessage">The specified commit message</param>
        Task CheckInAsync(IEnumerable<IChange> changedItems, string commitMessage);

        /// <summary>
        /// Reverts the specified changes in the opened project
        /// </summary>
        /// <param name="changedItems">The modified items which are to be reverted to the last version available</param>
        Task UndoChangesAsync(IEnumerable<IChange> changedItems);

        /// <summary>
        /// Disconnects from the current source control and cleans up the working folder
        /// </summary>
        Task Disconnect();

        /// <summary>
        /// Gets the latest version of the given path from the repository.
        /// </summary>
        Task GetLatestAsync(string path);

        /// <summary>
        /// Returns a specific services based on the type
        /// </summary>
        /// <typeparam name="T">Desired type</typeparam>
        T GetService<T>() where T : class;

        /// <summary>
        /// Sets the <see cref="WorkingFolder"/>.
        /// </summary>
        /// <param name="projectPath">The path of the project</param>
        Task SetWorkingFolder(string projectPath);

        /// <summary>
        /// Closes the working folder.
        /// </summary>
        Task CloseWorkingFolder();

        /// <summary>
        /// Checks if an item is ignored and should not be evaluated for status and operations
        /// </summary>
        /// <param name="path">Path to check</param>
        /// <returns>True if the file should be ingored by the provider</returns>
        bool IsConfigured(string path);

        /// <summary>
        /// Checks if the source control provider is initialized
        /// </summary>
        /// <returns>True if everything is initialized or false if there is no associated provider</returns>
        bool IsInitialized();
    }
}
