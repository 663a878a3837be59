using System.Collections.Generic;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.Interfaces
{
    /// <summary>
    /// Interface for the result of the check-in or undo dialog.
    /// </summary>
    public interface IChangesDialogResult : IDialogResult
    {
        /// <summary>
        /// Gets the list of changes that were selected by the user on the dialog.
        /// </summary>
        /// <returns>The list of selected changes.</returns>
        IEnumerable<IChange> GetSelectedChanges();
    }
}
