using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.Interfaces
{
    /// <summary>
    /// The interface that defines Central Repository related actions.
    /// </summary>
    public interface ICentralRepositorySourceControlProvider : ISourceControlProvider, ISourceControlProviderInfo, IContainsItem, IItemStatus, IAddItem, IEditItemAccess
    {
        /// <summary>
        /// Settings for the central repository this provider is connected to.
        /// </summary>
        CentralRepositorySettings Settings { get; }

        /// <summary>
        /// Closes the working folder.
        /// </summary>
        Task CloseWorkingFolder(bool clearLocks);
    }
}
