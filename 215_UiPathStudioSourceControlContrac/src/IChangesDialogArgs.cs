/*
 * Read-only view of the changes a changes dialog is given to show.
 */
using System.Collections.Generic;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public interface IChangesDialogArgs
    {
        IEnumerable<IChange> Changes { get; }
    }
}
