/*
 * Two array-in, array-out queries over changes: one keyed by a path, one combining a full change
 * list with a selected subset.
 */
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.Interfaces
{
    public interface IRelatedChangesService
    {
        IChange[] GetPathRelatedChanges(string path, IChange[] changes);
        IChange[] WithRelatedChanges(IChange[] changes, IChange[] selectedChanges);
    }
}
