/*
 * Settable undo dialog input that adds preselected changes to the inherited list of all changes.
 */
using System.Collections.Generic;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public class UndoDialogArgs : ChangesDialogArgs, IUndoDialogArgs
    {
        public IEnumerable<IChange> SelectedChanges { get; set; }
    }
}
