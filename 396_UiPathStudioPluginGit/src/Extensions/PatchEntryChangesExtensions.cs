namespace UiPath.Studio.Plugin.Git.Extensions
{
    using Interfaces.Core;

    using LibGit2Sharp;

    using SourceControl.Contracts.Interfaces;

    using Status = SourceControl.Contracts.Interfaces.Status;

    internal static class PatchEntryChangesExtensions
    {
        /// <summary>
        /// A change of a commit's diff, with repository-relative paths; the original path only
        /// where the file was renamed or copied.
        /// </summary>
        public static IChange ToChange(this PatchEntryChanges entry)
        {
            var status = entry.Status.ToContractsStatus();
            return new GitChange
            {
                Description = status.GetChangeDescription(),
                LocalItemPath = entry.Path,
                OriginalItemPath = entry.OldPath != entry.Path ? entry.OldPath : string.Empty,
                Status = status
            };
        }

        private static Status ToContractsStatus(this ChangeKind kind)
        {
            switch (kind)
            {
                case ChangeKind.Added:
                case ChangeKind.Copied:
                    return Status.Added;
                case ChangeKind.Deleted:
                    return Status.Deleted;
                case ChangeKind.Modified:
                case ChangeKind.TypeChanged:
                    return Status.Modified;
                case ChangeKind.Renamed:
                    return Status.Renamed;
                case ChangeKind.Conflicted:
                    return Status.Conflicted;
                case ChangeKind.Ignored:
                    return Status.Ignored;
                case ChangeKind.Untracked:
                    return Status.Untracked;
                case ChangeKind.Unmodified:
                    return Status.Unchanged;
                default:
                    return Status.Undefined;
            }
        }
    }
}
