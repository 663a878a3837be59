/*
 * Reduces a TFS ChangeType flag set to a single contract Status, testing flags in a fixed priority
 * order and returning the first match.
 */
using Microsoft.TeamFoundation.VersionControl.Client;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Tfs.Extensions
{
    public static class ChangeKindExtensions
    {
        public static Status ToContractsChange(this ChangeType changeType)
        {
            // The order decides combined flags: a rename, even one also flagged Edit or Delete,
            // reports Added, and Add wins over Delete. Exactly None gives None, and any other set
            // without these flags gives Normal.
            if (changeType.HasFlag(ChangeType.Rename) || changeType.HasFlag(ChangeType.SourceRename))
            {
                return Status.Added;
            }

            if (changeType.HasFlag(ChangeType.Add))
            {
                return Status.Added;
            }

            if (changeType.HasFlag(ChangeType.Delete))
            {
                return Status.Deleted;
            }

            if (changeType.HasFlag(ChangeType.Edit))
            {
                return Status.Modified;
            }

            if (changeType == ChangeType.None)
            {
                return Status.None;
            }

            return Status.Normal;
        }
    }
}
