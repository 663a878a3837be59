/*
 * Runs actions against a TFS workspace one at a time and keeps a per-path cache of item statuses.
 * Every action passes through ThreadSafeExecute, which holds the shared lock, opens a fresh
 * OperationRecord that the version-control event handlers fill in, and turns recorded errors into
 * exceptions. When an action ends, the record drives the cache: paths it checked in, undid or
 * retrieved are evicted, and paths with new pending changes are rewritten. GetStatusAsync reads
 * from that cache and refills it either with a bulk scan of a directory or with a query for a
 * single item. When the service is found unavailable, later status reads are answered from the
 * cache alone.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.TeamFoundation;
using Microsoft.TeamFoundation.VersionControl.Client;
using UiPath.Project;
using UiPath.Shared;
using UiPath.Shared.EnumerableExtensions;
using UiPath.Studio.App.Dispose;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Tfs.Interfaces;
using UiPath.Studio.Plugin.Tfs.Models;
using UiPath.Studio.Plugin.Tfs.Services.Core;
using UiPath.Studio.Plugin.Tfs.Wrappers;
using UiPath.Studio.Shared;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared;

namespace UiPath.Studio.Plugin.Tfs.Session
{
    /// <summary>
    /// The event handlers are attached in the constructor, so events from the server are recorded
    /// only while an action is running and _currentRecord is set.
    /// </summary>
    internal sealed class TfsSession : BaseSourceControlSession, ITfsSession
    {
        /// <summary>
        /// WriteBulkValues and GetCachedOrDefaultStatus take this lock, so a reader never sees a
        /// directory subtree after it is cleared but before it is refilled.
        /// </summary>
        private readonly object _bulkUpdateLock = new object();
        private readonly TfsDirectoryStatusService _directoryStatusService;
        private readonly IExtendedFileSystem _extendedFileSystem;
        /// <summary>
        /// Allows only one GetStatusAsync cache refill at a time. GetStatusAsync releases it
        /// through a DisposableAction so that it is freed even when the refill throws.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);
        [NotNull]
        private readonly IVersionControlServer _versionControl;

        private readonly IWorkspace _workspace;

        /// <summary>
        /// Keys are normalized paths from GetCacheKey. A missing key means the status is unknown,
        /// and GetStatusAsync then queries for it.
        /// </summary>
        private readonly ConcurrentDictionary<string, TfsItem> _statusCache = new ConcurrentDictionary<string, TfsItem>();
        /// <summary>
        /// Set only while ThreadSafeExecute runs an action. The event handlers use ?. on it, so
        /// events raised outside an action are dropped.
        /// </summary>
        [CanBeNull]
        private OperationRecord _currentRecord;

        public TfsSession([NotNull] IVersionControlServer versionControl,
                          [CanBeNull] IWorkspace workspace,
                          [NotNull] IExtendedFileSystem extendedFileSystem,
                          [NotNull] ProducerConsumerPair producerConsumer,
                          string repositoryPath = null)
            : base(producerConsumer, repositoryPath)
        {
            _versionControl = versionControl ?? throw new ArgumentNullException(nameof(versionControl));
            _workspace = workspace;
            _extendedFileSystem = extendedFileSystem ?? throw new ArgumentNullException(nameof(extendedFileSystem));
            AuthorizedUser = _versionControl.AuthorizedUser;

            AttachEvents();
            _directoryStatusService = new TfsDirectoryStatusService(_extendedFileSystem, _repositoryPath);
        }

        public event EventHandler<PendingChange> OnCheckInProgress;

        /// <summary>
        /// ExecuteAsyncInternal sets this to false when the service is unavailable. GetStatusAsync
        /// sets it back to true only for an asynchronous call that asks for server status or
        /// targets the repository root.
        /// </summary>
        public bool IsServiceAvailable { get; private set; } = true;

        bool ITfsSession.IsBusy => IsBusy;

        public string AuthorizedUser { get; }

        public void Dispose()
        {
            // The handlers are detached only when a workspace was supplied.
            if (_workspace != null) DetachEvents();
        }

        [ItemNotNull]
        public async Task<SourceControlOperationResult>
            ExecuteAndMonitorAffectedItemsAsync(Func<IWorkspace, bool> action, bool runSynchronously = false)
        {
            var (result, operationRecordRecord) = await ExecuteAsyncInternal(action, runSynchronously);
            var sourceControlOperationResult = new SourceControlOperationResult { Success = result };
            // Affected items are reported only when the action returned true. They are the local
            // paths of new and processed changes plus the retrieved files, with duplicate path
            // strings removed by Union.
            if (operationRecordRecord != null && result)
            {
                foreach (var affectedItem in operationRecordRecord.NewChanges.Union(operationRecordRecord.ProcessedChanges)
                                                                  .Where(c => c?.LocalItem != null)
                                                                  .Select(s => s.LocalItem).Union(operationRecordRecord.RetrievedFiles))
                    sourceControlOperationResult.AffectedItems.Add(affectedItem);
            }

            return sourceControlOperationResult;
        }

        public async Task<TResult> ExecuteAsync<TResult>(Func<IWorkspace, TResult> action, bool runSynchronously = false)
        {
            return (await ExecuteAsyncInternal(action, runSynchronously)).Item1;
        }

        public async Task<TfsItem> GetStatusAsync([NotNull] string path, [CanBeNull] IGetStatusOptions options = null,
                                                  bool runSynchronously = false)
        {
            // A null options argument falls back to new GetStatusOptions(); the refresh and
            // server-status flags below are read from it.
            options = options ?? new GetStatusOptions();
            if (!IsServiceAvailable)
            {
                // For example, a synchronous call while the service is unavailable returns the
                // cached status. An asynchronous call with FetchServerStatus set marks the service
                // available again and goes on to query.
                if (!runSynchronously
                    && (options.FetchServerStatus || path.IsPathEqual(_repositoryPath)))
                    IsServiceAvailable = true;
                else
                    return GetCachedOrDefaultStatus(path);
            }

            // Synchronous callers never query the server and get only what is already cached.
            if (runSynchronously) return GetCachedOrDefaultStatus(path);

            await _semaphoreSlim.WaitAsync();
            using (new DisposableAction(() => _semaphoreSlim.Release()))
            {
                // The server is queried only when a refresh is forced or the normalized path has
                // no cache entry.
                if (options.RefreshCache || !_statusCache.ContainsKey(GetCacheKey(path)))
                    try
                    {
                        await ExecuteAsync(workspace =>
                        {
                            // The bulk path returns null when server status is requested, when the
                            // path is not an existing directory, or when the scan left no entry
                            // for it. In those cases only the single item is queried.
                            var retrieved = TryBulkUpdate(path, options, workspace);
                            if (retrieved == null)
                                retrieved = GetWorkspaceItem(workspace, path, options.FetchServerStatus);
                            WriteStatus(path, retrieved);
                            // This runs inside the action, before ThreadSafeExecute checks the
                            // record for errors, so these failures do not make a status query
                            // throw.
                            _currentRecord?.Failures.RemoveAll(r => r.Code == "LocalVersionNotFoundException");
                            return true;
                        }, runSynchronously);
                    }
                    catch (TeamFoundationServiceUnavailableException exception)
                    {
                        // ExecuteAsyncInternal has already cleared IsServiceAvailable. The
                        // exception is traced and swallowed, and whatever is cached is returned.
                        exception.Trace();
                    }

                // When nothing is cached, the result is a new TfsItem with Status.None.
                return GetCachedOrDefaultStatus(path);
            }
        }

        // QueryPendingSets and CancelCurrentOperation are needed to get all pending changes on a server item ignoring the local mapping
        public async Task<List<PendingSet>> QueryPendingSets([NotNull] string serverItem, bool runSynchronously)
        {
            // Runs through the same serialized pipeline as every other action, so the query does
            // not overlap a running operation.
            return await ExecuteAsync(_ => QueryPendingSetsInternal(serverItem), runSynchronously);
        }

        public void CancelCurrentOperation()
        {
            // ThreadSafeExecute resets this flag to false before each action, so cancelling
            // affects only the operation currently running.
            _versionControl.Canceled = true;
        }

        private static string GetCacheKey([NotNull] string path)
        {
            return IWorkspaceExtensions.NormalizePath(path);
        }

        private void AttachEvents()
        {
            _versionControl.NonFatalError += VersionControl_NonFatalError;
            _versionControl.NewPendingChange += VersionControl_NewPendingChange;
            _versionControl.CommitCheckin += VersionControl_CommitCheckin;
            _versionControl.UndonePendingChange += VersionControl_UndonePendingChange;
            _versionControl.Getting += VersionControl_Getting;
            _versionControl.BeforeCheckinPendingChange += VersionControl_BeforeCheckinPendingChange;
        }

        private void DetachEvents()
        {
            _versionControl.NonFatalError -= VersionControl_NonFatalError;
            _versionControl.NewPendingChange -= VersionControl_NewPendingChange;
            _versionControl.CommitCheckin -= VersionControl_CommitCheckin;
            _versionControl.UndonePendingChange -= VersionControl_UndonePendingChange;
            _versionControl.Getting -= VersionControl_Getting;
            _versionControl.BeforeCheckinPendingChange -= VersionControl_BeforeCheckinPendingChange;
        }

        /// <summary>
        /// Asynchronous calls are queued on the producer-consumer pipeline, and synchronous ones
        /// run on the caller's thread. Both go through ThreadSafeExecute, so they serialize on the
        /// same lock. An ArgumentException is rethrown wrapped in a TfsOperationException.
        /// </summary>
        private async Task<(TResult, OperationRecord)> ExecuteAsyncInternal<TResult>(Func<IWorkspace, TResult> action,
                                                                                     bool runSynchronously = false)
        {
            try
            {
                var result = default(TResult);
                OperationRecord record = null;
                if (!runSynchronously)
                {
                    result = await _producerConsumer.Execute(_ => ThreadSafeExecute(action, out record));
                }
                else
                {
                    result = ThreadSafeExecute(action, out record);
                }

                return (result, record);
            }
            catch (TeamFoundationServiceUnavailableException ex)
            {
                ex.Trace();
                IsServiceAvailable = false;
                throw;
            }
            catch (ArgumentException ex)
            {
                throw new TfsOperationException(ex.Message, null, ex);
            }
        }

        /// <summary>
        /// Builds statuses for a whole directory tree with one local-version query and one
        /// pending-changes query, instead of one round trip per entry. If enumerating the directory
        /// fails, the result is an empty map.
        /// </summary>
        private IDictionary<string, TfsItem> GetBulkStatuses(IWorkspace workspace, [NotNull] string directory)
        {
            ItemSpec[] bulkTargetItems;
            try
            {
                // The directory itself is added to its descendants, and paths of 260 characters or
                // more are filtered out before ItemSpecs are built.
                bulkTargetItems = _extendedFileSystem.Directory
                                                     .EnumerateFileSystemEntries(directory, "*", SearchOption.AllDirectories)
                                                     .Union(new[] { directory })
                                                     .Where(p => IsPathLengthValid(p))
                                                     .Select(f => new ItemSpec(f, RecursionType.None))
                                                     .ToArray();
            }
            catch (Exception ex)
            {
                ex.Trace();
                return new Dictionary<string, TfsItem>();
            }

            // Uses the _workspace field. ThreadSafeExecute passes this same instance as the
            // workspace argument.
            var localVersions = _workspace.GetLocalVersionsDictionary(bulkTargetItems);
            var pendingChanges = _workspace.GetPendingChanges(directory, RecursionType.Full);
            PendingChange GetPendingChange(string path)
            {
                // This is a linear search over every pending change in the tree for each path,
                // matched with IsPathEqual.
                return pendingChanges.FirstOrDefault(c => c.LocalItem.IsPathEqual(path));
            }

            LocalVersion GetLocalVersion(string path)
            {
                // The dictionary is looked up with the normalized path, so each path is normalized
                // before the lookup.
                localVersions.TryGetValue(path.NormalizePath(), out var localVersion);
                return localVersion;
            }

            var statusMap = new Dictionary<string, TfsItem>();
            foreach (var item in bulkTargetItems)
            {
                var retrieved = GetWorkspaceItem(workspace, item.Item, false, GetPendingChange, GetLocalVersion);
                statusMap[GetCacheKey(item.Item)] = retrieved;
            }

            // The directory status service adjusts entries in the map in place. It is passed
            // GetCacheKey so that its keys match the cache keys.
            _directoryStatusService.UpdateParentDirectoryStatus(statusMap, GetCacheKey);

            return statusMap;
        }

        private TfsItem GetCachedOrDefaultStatus(string path)
        {
            lock (_bulkUpdateLock)
            {
                _statusCache.TryGetValue(GetCacheKey(path), out var retrieved);
                return retrieved ?? new TfsItem(path, Status.None);
            }
        }

        // TFS v15 API throws PathTooLongException for paths exceeding CLR-imposed path length limit.
        // Don't query TFS server for such paths, return unversioned for them.
        private TfsItem GetWorkspaceItem([NotNull] IWorkspace workspace, [NotNull] string path, bool fetchServerStatus,
                                         Func<string, PendingChange> getPendingChange = null,
                                         Func<string, LocalVersion> getLocalVersion = null)
        {
            // Paths outside the session's scope are also returned as Status.None without any
            // workspace query.
            if (!IsPathInScope(path) || !IsPathLengthValid(path)) return new TfsItem(path, Status.None);

            var items = new[] { new ItemSpec(path, RecursionType.None) };
            // When no lookups are supplied, each one queries the workspace for this single path.
            // GetBulkStatuses supplies its own lookups backed by its tree-wide results.
            getPendingChange = getPendingChange ?? (f => workspace.GetPendingChanges(f)?.FirstOrDefault());
            getLocalVersion = getLocalVersion ?? (f => workspace.GetLocalVersions(items)?.FirstOrDefault()?.FirstOrDefault());

            List<PendingSet> pendingSets = null;
            Item serverItem = null;
            PendingChange parentChange = null;
            var pendingChange = getPendingChange.Invoke(path);
            var localVersion = getLocalVersion.Invoke(path);
            // Server queries run only for items that have a local version and only when server
            // status is requested. They fetch the latest server item and the pending sets on it,
            // and, if this path has no pending change, the first repository change that affects
            // this path.
            if (localVersion != null && fetchServerStatus)
            {
                serverItem = workspace.GetVersionControlServerItems(items[0], VersionSpec.Latest)?.Items.FirstOrDefault();
                pendingSets = QueryPendingSetsInternal(serverItem?.ServerItem);
                if (pendingChange == null && _repositoryPath != null)
                    parentChange = workspace.GetPendingChanges(_repositoryPath, RecursionType.Full)
                                            .Where(ch => ch.AffectsLocalItem(path)).FirstOrDefault();
            }

            TfsItem remote = null;
            // Precedence: a pending change defines the status. Otherwise a local version yields
            // Status.Shelved, and otherwise the status is Status.None.
            if (pendingChange != null)
                remote = new TfsItem(
                    pendingChange,
                    workspace.IsLocalItemModified);

            if (remote == null && localVersion != null) remote = new TfsItem(path, Status.Shelved);

            remote = remote ?? new TfsItem(path, Status.None);
            remote.LocalVersion = localVersion?.Version;
            remote.ServerItem = serverItem;

            remote.PendingSets = pendingSets;
            remote.ParentChange = parentChange;
            return remote;
        }

        private bool IsPathLengthValid(string path)
        {
            // The comparison is strict: a 259-character path passes and a 260-character path does
            // not.
            return path.Length < 260;
        }

        private List<PendingSet> QueryPendingSetsInternal(string serverItem)
        {
            // Returns null when there is no repository root or no server item, so PendingSets
            // stays null for items the server does not return.
            if (_repositoryPath == null) return null;
            if (serverItem == null) return null;
            // Queries the pending sets under the whole repository root and keeps only those with a
            // change that affects the given server item.
            return _versionControl
                   .QueryPendingSets(new[] { new ItemSpec(_repositoryPath, RecursionType.Full) })
                   .Where(p => p.PendingChanges.Any(c => c.AffectsServerItem(serverItem))).ToList();
        }

        /// <summary>
        /// Holds _sync for the whole action, sets IsBusy, and opens a new OperationRecord for the
        /// event handlers to fill. Recorded errors that are warnings are only traced; any other
        /// error is thrown. The finally block updates the cache from the record whether or not the
        /// action succeeded.
        /// </summary>
        private TResult ThreadSafeExecute<TResult>(Func<IWorkspace, TResult> action, out OperationRecord operationRecordRecord)
        {
            lock (_sync)
            {
                IsBusy = true;
                _versionControl.Canceled = false;
                try
                {
                    _currentRecord = new OperationRecord();
                    var result = action.Invoke(_workspace);
                    if (_currentRecord.HasErrors)
                    {
                        var exception = _currentRecord.CreateTfsOperationException();
                        if (exception.IsWarning())
                            exception.Trace();
                        else
                            throw exception;
                    }

                    return result;
                }
                finally
                {
                    // Eviction comes first, so a path that was both processed and given a new
                    // change ends up holding the new change's status and not an empty entry.
                    foreach (var modified in _currentRecord.ProcessedChanges.Where(c => c?.LocalItem != null).Select(c => c.LocalItem)
                                                           .Union(_currentRecord.RetrievedFiles))
                        _statusCache.TryRemove(GetCacheKey(modified), out _);
                    foreach (var change in _currentRecord.NewChanges.Where(c => c?.LocalItem != null))
                    {
                        var localItem = change.LocalItem;
                        var status = new TfsItem(change, _workspace.IsLocalItemModified);
                        WriteStatus(localItem, status);
                    }

                    // The out parameter is assigned in finally. It reaches the caller only when no
                    // exception escapes.
                    operationRecordRecord = _currentRecord;
                    _currentRecord = null;
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        ///     Tries to perform a bulk update on the directory when the path is a directory and the server status is not required
        /// </summary>
        /// <returns> The retrieved status for the directory or null of not possible</returns>
        private TfsItem TryBulkUpdate(string path, IGetStatusOptions options, IWorkspace workspace)
        {
            TfsItem retrieved = null;
            //Do not update when the server status is required
            if (!options.FetchServerStatus && _extendedFileSystem.Directory.Exists(path))
            {
                var statusMap = GetBulkStatuses(workspace, path);

                // If the scan failed and returned an empty map, this clears the subtree. The
                // lookup below then yields null and the caller queries the single item instead.
                WriteBulkValues(path, statusMap);
                _statusCache.TryGetValue(GetCacheKey(path), out retrieved);
            }

            return retrieved;
        }

        private void VersionControl_BeforeCheckinPendingChange([NotNull] object sender, ProcessingChangeEventArgs e)
        {
            // This is forwarded to subscribers even when no record is active.
            OnCheckInProgress?.Invoke(sender, e.PendingChange);
        }

        private void VersionControl_CommitCheckin([NotNull] object sender, CommitCheckinEventArgs e)
        {
            // Checked-in changes are treated as processed, so ThreadSafeExecute evicts their paths
            // from the cache.
            _currentRecord?.ProcessedChanges.AddRange(e.Changes);
        }

        private void VersionControl_Getting([NotNull] object sender, GettingEventArgs e)
        {
            // Both the target and source local paths of a get are recorded, so a moved file is
            // evicted from the cache at both locations.
            if (e.TargetLocalItem != null) _currentRecord?.RetrievedFiles.Add(e.TargetLocalItem);

            if (e.SourceLocalItem != null) _currentRecord?.RetrievedFiles.Add(e.SourceLocalItem);
        }

        private void VersionControl_NewPendingChange([NotNull] object sender, PendingChangeEventArgs e)
        {
            _currentRecord?.NewChanges.Add(e.PendingChange);
        }

        private void VersionControl_NonFatalError([NotNull] object sender, ExceptionEventArgs e)
        {
            // Exceptions and failures are kept in separate lists. GetStatusAsync removes only the
            // failures it expects.
            if (e.Exception != null) _currentRecord?.Exceptions.Add(e.Exception);

            if (e.Failure != null) _currentRecord?.Failures.Add(e.Failure);
        }

        private void VersionControl_UndonePendingChange([NotNull] object sender, PendingChangeEventArgs e)
        {
            // Undone changes are evicted from the cache like checked-in ones.
            _currentRecord?.ProcessedChanges.Add(e.PendingChange);
        }

        /// <summary>
        ///     Writes the values for status + localVersion + serverItem in a bulk fashion
        /// </summary>
        private void WriteBulkValues([NotNull] string rootDir, [NotNull] IDictionary<string, TfsItem> statusMap)
        {
            lock (_bulkUpdateLock)
            {
                // Clears every key under rootDir and the root itself before writing the new map.
                // Entries for items that vanished from disk are dropped rather than left stale.
                _statusCache.RemoveAll(p => rootDir.IsPathBaseOf(p.Key));
                _statusCache.TryRemove(GetCacheKey(rootDir), out _);
                statusMap.ForEach(pair => _statusCache[pair.Key] = pair.Value);
            }
        }

        private void WriteStatus([NotNull] string path, [CanBeNull] TfsItem item)
        {
            var normalized = GetCacheKey(path);
            // A null item removes the entry, so the next status request queries again.
            if (item != null)
                _statusCache[normalized] = item;
            else
                _statusCache.TryRemove(normalized, out _);
        }
    }
}
