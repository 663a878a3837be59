/*
 * Answers source-control status queries for files and folders from caches filled by a full
 * repository status scan. GetItemStatus and GetItemStatusAsync run GetItemStatusCore inside the
 * session. GetItemStatusCore first lets UpdateCache rescan: always on the first call, and later
 * only on a refresh request that passes PassesCachePreliminaryChecks. It then looks the path up in
 * the file caches, then in the directory cache. A scan fills either the staged or the promoted
 * file cache, and UpdateDirectoryCache derives a status for each folder and carries it up to the
 * working directory.
 */
using UiPath.Project;
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using LibGit2Sharp;
using UiPath.Studio.Plugin.Git.Extensions;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Shared;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Extensions;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    public class ItemStatusService : IItemStatusService
    {
        private readonly IFileSystem _fileSystem;
        private readonly IRepositoryStatusService _repositoryStatusService;

        /// <summary>
        /// Folder status keyed by GetDirectoryCacheKey, so separator differences at either end of a
        /// path do not split entries; rebuilt from scratch on every scan.
        /// </summary>
        private Dictionary<string,Status> _directoryStatusCache;
        /// <summary>
        /// Entries answered on every lookup, keyed by absolute local path; null until the first
        /// scan, which is what forces that first scan.
        /// </summary>
        private Dictionary<string,StatusEntry> _promotedFileStatusCache;
        /// <summary>
        /// Entries from a staging scan, answered only by lookups without a refresh request; a
        /// refreshed lookup moves the entry into the promoted cache instead.
        /// </summary>
        private Dictionary<string,StatusEntry> _stagedFileStatuscache;
        /// <summary>
        /// Paths whose state was Ignored in the last scan; a non-staging refresh for any path
        /// beneath one of them is refused.
        /// </summary>
        private List<string> _ignoredPaths = new List<string>();

        public string WorkingFolder { get; set; }

        public ItemStatusService(IFileSystem fileSystem, IRepositoryStatusService repositoryStatusService)
        {
            _fileSystem = fileSystem;
            _repositoryStatusService = repositoryStatusService;
        }

        public Status? GetItemStatus(IGitSession session, string path, IGetStatusOptions options = null)
            => session.Execute(() => GetItemStatusCore(session.WorkingDirectory, path, options));

        public async Task<Status?> GetItemStatusAsync(IGitSession session, string path, IGetStatusOptions options = null)
            => await session.ExecuteAsync(()=> GetItemStatusCore(session.WorkingDirectory, path, options));

        public Status GetItemStatusCore(string workingDirectory, string path, IGetStatusOptions options = null)
        {
            if (string.IsNullOrWhiteSpace(path)) throw new ArgumentNullException(nameof(path));

            UpdateCache(workingDirectory, path, options);

            // Runs after the possible rescan, so a staged entry that the rescan did not replace is
            // promoted and found by TryGetFileStatus below.
            if (options?.RefreshCache == true) PromoteStatus(path);

            // File caches are checked before the directory cache, so a path present in both is
            // answered as a file.
            if (TryGetFileStatus(path, options, out var fileStatus)) return fileStatus;
            if (TryGetDirectoryStatus(path, out var directoryStatus)) return directoryStatus;

            return Status.None;
        }

        private void AssignStatusForAllDirectories(string workingDirKey)
        {
            // Descending key order means a longer path is handled before its own prefix, for
            // example "C:\r\a\b" before "C:\r\a".
            var fileStatuses = _directoryStatusCache.OrderByDescending(p => p.Key).ToList();

            foreach (var f in fileStatuses)
            {
                var dir = f.Key;
                if (dir == workingDirKey) continue;

                while (true)
                {
                    var parentDir = _fileSystem.Path.GetDirectoryName(dir);
                    var parentKey = GetDirectoryCacheKey(parentDir);
                    // An ancestor already marked ChangesStaged is never overwritten, so one
                    // changed file keeps every folder above it marked even when siblings are
                    // unchanged.
                    if (_directoryStatusCache.TryGetValue(parentKey, out var currentDirectoryValue)
                        && currentDirectoryValue == Status.ChangesStaged) break;
                    _directoryStatusCache[parentKey] = f.Value;
                    if (parentKey == workingDirKey) break;
                    dir = parentDir;
                }
            }
        }

        /// <summary>
        /// For example "\repo\src\" and "repo/src" both become "repo\src" on Windows, since
        /// separators are trimmed only at the ends.
        /// </summary>
        private string GetDirectoryCacheKey(string path)
            => path.Trim(_fileSystem.Path.DirectorySeparatorChar, _fileSystem.Path.AltDirectorySeparatorChar);

        private bool HasChanges(StatusEntry entry)
            => StatusExtensions.IsEdit(entry.State.FileToContractsStatus());

        private void PromoteStatus(string path)
        {
            if (!_stagedFileStatuscache.TryGetValue(path, out var status)) return;

            _promotedFileStatusCache[path] = status;
            _stagedFileStatuscache.Remove(path);
        }

        private bool TryGetDirectoryStatus(string path, out Status result)
        {
            result = Status.None;
            var pathKey = GetDirectoryCacheKey(path);
            if (_directoryStatusCache.TryGetValue(pathKey, out result)) return true;

            return false;
        }

        private bool TryGetFileStatus(string path, IGetStatusOptions options, out Status result)
        {
            result = Status.None;
            if (_promotedFileStatusCache.TryGetValue(path, out var status))
            {
                result = status.State.FileToContractsStatus();
                return true;
            }

            // With a refresh request the staged cache is skipped, so only an entry promoted by
            // PromoteStatus or a full scan answers.
            if (options?.RefreshCache != true && _stagedFileStatuscache.TryGetValue(path, out var staged))
            {
                result = staged.State.FileToContractsStatus();
                return true;
            }

            return false;
        }

        private void UpdateCache(string workingDirectory, string path, IGetStatusOptions options)
        {
            // Parsed as null-check OR (refresh AND checks): the first call always scans, and later
            // calls scan only on a refresh request that passes the checks.
            var isUpdateAllowed = _promotedFileStatusCache == null ||
                                  options?.RefreshCache == true && PassesCachePreliminaryChecks(workingDirectory, path, options);

            if (!isUpdateAllowed) return;

            var statusOptions = new StatusOptions
            {
                DetectRenamesInWorkDir = true,
                DetectRenamesInIndex = true,
                IncludeUnaltered = true,
                IncludeIgnored = true,
                IncludeUntracked = true,
                RecurseIgnoredDirs = true
            };
            _repositoryStatusService.RetrieveStatus(workingDirectory, statusOptions,  (tempRepository, repoStatus) =>
            {
                // Only the first entry per FilePath is kept, so ToDictionary cannot fail on
                // duplicates; keys become absolute local paths matching the paths callers query
                // with.
                var statusResult = repoStatus.GroupBy(entry => entry.FilePath).Select(g => g.First())
                    .ToDictionary(f => new Uri(_fileSystem.Path.Combine(workingDirectory, f.FilePath)).LocalPath);

                // Whichever cache does not receive the scan is emptied, so stale entries from an
                // earlier scan never survive beside new ones.
                if (options?.CanUseCacheStaging == true)
                {
                    _stagedFileStatuscache = statusResult;
                    _promotedFileStatusCache = new Dictionary<string, StatusEntry>();
                }
                else
                {
                    _promotedFileStatusCache = statusResult;
                    _stagedFileStatuscache = new Dictionary<string, StatusEntry>();
                }
                UpdateDirectoryCache(tempRepository, statusResult);
            });
        }

        private bool PassesCachePreliminaryChecks(string workingDirectory, string path, IGetStatusOptions options)
        {
            // A refresh of the configured folder or the session's working directory always
            // rescans, even though they are directories.
            if (WorkingFolder != null &&  path.IsPathEqual(WorkingFolder)) return true;
            if (WorkingFolder != workingDirectory && path.IsPathEqual(workingDirectory)) return true;
            // Any other existing directory never triggers a rescan; its status comes from the
            // directory cache.
            if (_fileSystem.Directory.Exists(path)) return false;
            if (options?.CanUseCacheStaging != true)
            {
                if (_ignoredPaths.Any(ignored => ignored.IsPathBaseOf(path)))
                    return false;
            }
            else if (_stagedFileStatuscache.ContainsKey(path))
            {
                return false;
            }
            return true;
        }

        private void UpdateDirectoryCache(IRepository repository, Dictionary<string, StatusEntry> cache)
        {
            _directoryStatusCache = new Dictionary<string, Status>();
            var workingDirKey = GetDirectoryCacheKey(repository.GetWorkingDirectory());
            _directoryStatusCache[workingDirKey] = Status.NoChange;

            // Files whose status maps to None are dropped before grouping, so a folder holding
            // only such files gets no entry of its own.
            var directoryFiles = cache.Where(f => f.Value.State.FileToContractsStatus() != Status.None)
                .GroupBy(f => _fileSystem.Path.GetDirectoryName(f.Key)).OrderByDescending(g => g.Key);

            foreach (var dir in directoryFiles)
            {
                var directoryStatus = Status.NoChange;
                // One edited file makes the folder ChangesStaged; otherwise it is Ignored only if
                // every counted file is ignored, and NoChange in every other case.
                if (dir.Any(f => HasChanges(f.Value))) directoryStatus = Status.ChangesStaged;
                else if (dir.All(f => f.Value.State == FileStatus.Ignored)) directoryStatus = Status.Ignored;

                _directoryStatusCache[GetDirectoryCacheKey(dir.Key)] = directoryStatus;
            }

            AssignStatusForAllDirectories(workingDirKey);

            _ignoredPaths = cache.Where(p => p.Value.State == FileStatus.Ignored).Select(p => p.Key).ToList();
        }
    }
}
