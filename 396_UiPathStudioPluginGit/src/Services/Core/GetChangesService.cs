/*
 * Builds the list of changed files for a repository as contract change objects with absolute
 * paths. Status is retrieved with rename detection in both index and working directory. The added,
 * modified, removed, missing, renamed and staged entries are merged, keeping one entry per file
 * path, and entries whose state is exactly NewInWorkdir are dropped. Each remaining entry becomes
 * a GitChange with its status, description and full path, plus the full original path for renames.
 */
using IGetChangesService = UiPath.Studio.Plugin.Git.Interfaces.Core.IGetChangesService;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using LibGit2Sharp;
using UiPath.Studio.Plugin.Git.Extensions;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Extensions;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    public class GetChangesService : IGetChangesService
    {
        private readonly IFileSystem _fileSystem;
        private readonly IRepositoryStatusService _repositoryStatusService;

        public GetChangesService(IFileSystem fileSystem, IRepositoryStatusService repositoryStatusService)
        {
            _fileSystem = fileSystem;
            _repositoryStatusService = repositoryStatusService;
        }

        public IEnumerable<IChange> GetChanges(IRepository repository)
        {
            var workingDir = repository.GetWorkingDirectory();
            IReadOnlyCollection<IChange> result = null;
            _repositoryStatusService.RetrieveStatus(workingDir, new StatusOptions
            {
                DetectRenamesInWorkDir = true,
                DetectRenamesInIndex = true,
                IncludeIgnored = false,
                IncludeUntracked = true
            }, (tempRepository, repoStatus) =>
            {
                // Union removes repeated entries, and grouping by path keeps the first entry seen,
                // so a file that falls in several categories is listed once.
                var mergedRepositoryStatusEntries = repoStatus.Added
                .Union(repoStatus.Modified)
                .Union(repoStatus.Removed)
                .Union(repoStatus.Missing)
                .Union(repoStatus.RenamedInIndex)
                .Union(repoStatus.RenamedInWorkDir)
                .Union(repoStatus.Staged)
                .GroupBy(entry => entry.FilePath)
                .Select(g => g.First());

                // The comparison is exact, so only entries whose state is NewInWorkdir alone are
                // removed; result stays null if the callback never runs.
                result = new ReadOnlyCollection<IChange>(mergedRepositoryStatusEntries.Where(c => c.State != FileStatus.NewInWorkdir)
                    .Select(c => ToContractsChange(tempRepository, c)).ToList());
            });
            return result;
        }

        public async Task<IEnumerable<IChange>> GetChangesAsync(IGitSession session) =>
            await session.ExecuteAsync(r => GetChanges(r));

        /// <summary>
        /// Uri.LocalPath normalizes the joined path, so the working directory plus dir/a.xaml comes
        /// back with backslash separators on Windows.
        /// </summary>
        private string GetFullPath(IRepository repository, string relativePath) =>
            new System.Uri(_fileSystem.Path.Combine(repository.Info.WorkingDirectory, relativePath)).LocalPath;

        private IChange ToContractsChange(IRepository repository, StatusEntry change)
        {
            var result = new GitChange
            {
                Description = change.State.FileToContractsStatus().GetChangeDescription(),
                LocalItemPath = GetFullPath(repository, change.FilePath),
                OriginalItemPath = string.Empty,
                Status = change.State.FileToContractsStatus()
            };

            // Index rename details take priority over working-directory ones; without either,
            // OriginalItemPath stays empty.
            var originalPath = change.HeadToIndexRenameDetails?.OldFilePath ?? change.IndexToWorkDirRenameDetails?.OldFilePath;
            if (!string.IsNullOrEmpty(originalPath))
            {
                result.OriginalItemPath = GetFullPath(repository, originalPath);
            }

            return result;
        }
    }
}
