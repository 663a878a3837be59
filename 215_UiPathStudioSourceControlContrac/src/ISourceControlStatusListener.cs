using System.Threading.Tasks;
using System.Collections.Generic;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// Service that is used to notify other modules
    /// about changes in items statuses.
    /// </summary>
    public interface ISourceControlStatusListener
    {
        /// <summary>
        /// Indicates that some operation will occur that will
        /// change the status of the selected items.
        /// </summary>
        /// <param name="paths">Paths of the affected items.</param>
        /// <param name="operationType">Which type of operation has occurred.</param>
        Task HandleStatusUpdating(IReadOnlyCollection<string> paths, OperationType operationType);

        /// <summary>
        /// Indicates that some operation has ocurred that changed
        /// the status of some items.
        /// Method is required to sync up the status of the selected items with the UI.
        /// </summary>
        /// <param name="paths">Paths of the affected items.</param>
        /// <param name="operationType">Which type of operation has occurred.</param>
        Task HandleStatusUpdated(IReadOnlyCollection<string> paths, OperationType operationType);
    }
}
