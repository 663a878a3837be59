/*
 * Settable list of changes, used as the base of the check-in and undo dialog arguments.
 */
using System.Collections.Generic;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public class ChangesDialogArgs
    {
        public IEnumerable<IChange> Changes { get; set; }
    }
}
