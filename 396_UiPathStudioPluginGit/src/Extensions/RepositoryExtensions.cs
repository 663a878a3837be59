namespace UiPath.Studio.Plugin.Git.Extensions
{
    using LibGit2Sharp;

    using SourceControl.Contracts.Interfaces;

    using Status = SourceControl.Contracts.Interfaces.Status;

    internal static class RepositoryExtensions
    {
        /// <summary>
        /// The repository's working directory without a trailing separator (null for a bare
        /// repository).
        /// </summary>
        public static string GetWorkingDirectory(this IRepository repository)
        {
            return repository.Info.WorkingDirectory?.TrimEnd('\\', '/');
        }

        /// <summary>
        /// The source control status of a file's Git state: a conflict or ignore first, then a
        /// rename, an addition (staged; untracked when only in the working directory), a deletion
        /// and a modification.
        /// </summary>
        public static Status FileToContractsStatus(this FileStatus state)
        {
            if (state == FileStatus.Unaltered) return Status.Unchanged;
            if (state.HasFlag(FileStatus.Nonexistent)) return Status.None;
            if (state.HasFlag(FileStatus.Conflicted)) return Status.Conflicted;
            if (state.HasFlag(FileStatus.Ignored)) return Status.Ignored;

            var modified = (state & (FileStatus.ModifiedInIndex | FileStatus.ModifiedInWorkdir | FileStatus.TypeChangeInIndex | FileStatus.TypeChangeInWorkdir)) != 0;
            if ((state & (FileStatus.RenamedInIndex | FileStatus.RenamedInWorkdir)) != 0) return modified ? Status.MovedAndChanged : Status.Renamed;
            if (state.HasFlag(FileStatus.NewInIndex)) return Status.Added;
            if (state.HasFlag(FileStatus.NewInWorkdir)) return Status.Untracked;
            if ((state & (FileStatus.DeletedFromIndex | FileStatus.DeletedFromWorkdir)) != 0) return Status.Deleted;
            if (modified) return Status.Modified;

            return Status.Undefined;
        }
    }
}
