/*
 * Describes one local file under version control: its path, its pending change if one exists, a
 * status derived from that change, and server-side details that callers fill in later. The status
 * is computed once, in the constructor that takes a pending change.
 */
using Microsoft.TeamFoundation.VersionControl.Client;
using System;
using System.Collections.Generic;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Tfs
{
    public class TfsItem
    {
        /// <summary>
        /// checkFileModified lets the caller decide whether an edited file really differs; it may
        /// return null when that is unknown.
        /// </summary>
        public TfsItem(PendingChange change, Func<PendingChange, bool?> checkFileModified)
        {
            LocalItem = change.LocalItem;
            Change = change;
            LocalStatus = GetStatusFromPendingChange(change, checkFileModified);
        }

        public TfsItem(string localItem, Status localStatus)
        {
            LocalItem = localItem;
            LocalStatus = localStatus;
        }

        public PendingChange Change { get; }
        public string LocalItem { get; }
        public Status LocalStatus { get; internal set; }
        public int? LocalVersion { get; internal set; }
        public PendingChange ParentChange { get; set; }
        public IEnumerable<PendingSet> PendingSets { get; set; }
        public Item ServerItem { get; set; }
        /// <summary>
        /// An item is up to date when no local version is known, or when the local version is at
        /// least the server item's changeset. With LocalVersion 5 and a null ServerItem, the
        /// comparison with null is false, so the item counts as not up to date.
        /// </summary>
        public bool IsUpToDate() => LocalVersion == null || LocalVersion >= ServerItem?.ChangesetId;

        #region Private Methods

        private static Status GetStatusFromPendingChange(PendingChange change, Func<PendingChange, bool?> checkFileModified)
        {
            if (change == null)
                return Status.Failed;

            if (change.IsAdd)
                return Status.Added;

            if (change.IsRename)
                return Status.Renamed;

            // Only an explicit false marks an edit as Conflicted; true or null both give Modified.
            // The add check comes before the rename check, so an add that is also a rename counts
            // as Added. Deletes and other changes fall through to Failed.
            if (change.IsEdit)
                return checkFileModified(change) == false ? Status.Conflicted : Status.Modified;

            return Status.Failed;
        }

        #endregion
    }
}
