/*
 * Extension methods that tell whether a pending change touches a given local or server path, and
 * that map a change to the status shown to users. Both the current path and the source path of a
 * change are checked.
 */
using Microsoft.TeamFoundation.VersionControl.Client;
using Microsoft.TeamFoundation.VersionControl.Common;
using UiPath.Project;
using UiPath.Studio.Shared;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Tfs.Wrappers
{
    internal static class PendingChangeExtensions
    {
        public static bool AffectsLocalItem(this PendingChange pendingChange, string localItem)
        {
            if (pendingChange.ItemType == ItemType.Folder)
            {
                // A folder change affects each item located under either its current or its source
                // local path.
                return pendingChange.LocalItem?.IsPathBaseOf(localItem) == true ||
                       pendingChange.SourceLocalItem?.IsPathBaseOf(localItem) == true;
            }
            else
            {
                // File changes match only by exact string equality on either the current or the
                // source local path.
                return pendingChange.LocalItem == localItem || pendingChange.SourceLocalItem == localItem;
            }
        }

        public static bool AffectsServerItem(this PendingChange pendingChange, string serverItem)
        {
            // Server paths match when either one is a subitem of the other. As a result, both a
            // change to a parent folder and a change to a child item count.
            if (IsSubitemChange(pendingChange.SourceServerItem, serverItem) ||
                IsSubitemChange(pendingChange.ServerItem, serverItem))
            {
                return true;
            }
            else
            {
                // Without a parent or child relation, only an exact match on the current or source
                // server path counts.
                return pendingChange.ServerItem == serverItem || pendingChange.SourceServerItem == serverItem;
            }
        }

        public static Status GetSourceControlStatus(this PendingChange change)
        {
            if (change == null)
            {
                return Status.None;
            }
            else if (change.IsAdd)
            {
                return Status.Added;
            }
            else if (change.IsDelete)
            {
                return Status.Removed;
            }
            else if (change.IsRename)
            {
                return Status.Renamed;
            }
            else
            {
                return Status.Modified;
            }
        }

        private static bool IsSubitemChange(string path1, string path2)
        {
            // Null paths never match, so VersionControlPath is never called with null.
            if (path1 == null || path2 == null)
            {
                return false;
            }

            return VersionControlPath.IsSubItem(path1, path2) || VersionControlPath.IsSubItem(path2, path1);
        }
    }
}
