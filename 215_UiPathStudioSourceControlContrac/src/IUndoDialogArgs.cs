/*
 * Undo dialog input: all changes, plus the ones preselected for undoing.
 */
using System.Collections.Generic;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public interface IUndoDialogArgs : IChangesDialogArgs
    {
        IEnumerable<IChange> SelectedChanges { get; }
    }
}
