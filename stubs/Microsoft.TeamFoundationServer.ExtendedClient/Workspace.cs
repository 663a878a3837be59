// Stand-in for the Team Foundation client's workspace: server folders mapped to local folders,
// the versions got into them and the changes pended there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.TeamFoundation.VersionControl.Common;

namespace Microsoft.TeamFoundation.VersionControl.Client
{
    public class Workspace
    {
        private readonly object _sync = new object();
        // Server path (lower case) -> version got into the workspace.
        private readonly Dictionary<string, int> _localVersions = new Dictionary<string, int>();
        private readonly List<PendingChange> _pendingChanges = new List<PendingChange>();

        internal Workspace(VersionControlServer server, string name, string owner, WorkingFolder[] folders)
        {
            VersionControlServer = server;
            Name = name;
            OwnerName = owner;
            Folders = folders;
        }

        public string Name { get; }
        public string OwnerName { get; }
        public WorkingFolder[] Folders { get; }
        public VersionControlServer VersionControlServer { get; }

        public string TryGetServerItemForLocalItem(string localItem)
        {
            if (VersionControlPath.IsServerItem(localItem)) return localItem;
            var full = Path.GetFullPath(localItem).TrimEnd(Path.DirectorySeparatorChar);
            foreach (var folder in Folders)
            {
                var local = Path.GetFullPath(folder.LocalItem).TrimEnd(Path.DirectorySeparatorChar);
                if (string.Equals(full, local, StringComparison.OrdinalIgnoreCase)) return folder.ServerItem;
                if (full.StartsWith(local + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                    return VersionControlPath.Combine(folder.ServerItem, full.Substring(local.Length + 1).Replace(Path.DirectorySeparatorChar, '/'));
            }
            return null;
        }

        public string TryGetLocalItemForServerItem(string serverItem)
        {
            if (!VersionControlPath.IsServerItem(serverItem)) return serverItem;
            foreach (var folder in Folders)
            {
                if (!VersionControlPath.IsSubItem(serverItem, folder.ServerItem)) continue;
                var relative = serverItem.Length > folder.ServerItem.TrimEnd('/').Length ? serverItem.Substring(folder.ServerItem.TrimEnd('/').Length + 1) : "";
                return relative.Length == 0 ? Path.GetFullPath(folder.LocalItem).TrimEnd(Path.DirectorySeparatorChar)
                                            : Path.Combine(Path.GetFullPath(folder.LocalItem), relative.Replace('/', Path.DirectorySeparatorChar));
            }
            return null;
        }

        public PendingChange[] GetPendingChanges() { lock (_sync) return _pendingChanges.ToArray(); }

        /// <summary>Pending changes at or under the path (local or server), on either their current or source item.</summary>
        public PendingChange[] GetPendingChanges(string path, RecursionType recursion)
        {
            var server = TryGetServerItemForLocalItem(path);
            if (server == null) return new PendingChange[0];
            lock (_sync)
                return _pendingChanges.Where(c => InScope(c.ServerItem, server, recursion) || c.SourceServerItem != null && InScope(c.SourceServerItem, server, recursion)).ToArray();
        }

        public LocalVersion[][] GetLocalVersions(ItemSpec[] items, bool sortAscending)
        {
            return items.Select(spec =>
            {
                var server = TryGetServerItemForLocalItem(spec.Item);
                if (server == null) return new LocalVersion[0];
                lock (_sync)
                    return _localVersions.Where(p => InScope(p.Key, server, spec.RecursionType))
                                         .Select(p => new LocalVersion(TryGetLocalItemForServerItem(VersionControlServer.GetItem(p.Key, int.MaxValue)?.ServerItem ?? p.Key), p.Value))
                                         .ToArray();
            }).ToArray();
        }

        public int PendDelete(string[] paths, RecursionType recursion, LockLevel lockLevel, bool updateDisk)
        {
            var count = 0;
            foreach (var path in paths)
            {
                var server = TryGetServerItemForLocalItem(path);
                if (server == null) continue;
                List<string> items;
                lock (_sync) items = _localVersions.Keys.Where(k => InScope(k, server, recursion)).ToList();
                foreach (var item in items)
                {
                    var existing = VersionControlServer.GetItem(item, int.MaxValue);
                    if (existing == null) continue;
                    if (Pend(TryGetLocalItemForServerItem(existing.ServerItem), ChangeType.Delete, existing.ItemType, requireVersioned: true)) count++;
                }
            }
            return count;
        }

        /// <summary>Undoes the changes: edits and deletes get the workspace version back, renames move back.</summary>
        public int Undo(PendingChange[] changes)
        {
            var count = 0;
            foreach (var change in changes)
            {
                lock (_sync)
                    if (!_pendingChanges.Remove(change)) continue;
                if (change.IsRename && File.Exists(change.LocalItem)) File.Move(change.LocalItem, change.SourceLocalItem);
                else if ((change.IsEdit || change.IsDelete) && !change.IsAdd && change.ItemType == ItemType.File)
                    VersionControlServer.DownloadFile(change.ServerItem, new ChangesetVersionSpec(change.Version), change.LocalItem);
                else if (change.IsDelete && change.ItemType == ItemType.Folder) Directory.CreateDirectory(change.LocalItem);
                VersionControlServer.RaiseUndone(change);
                count++;
            }
            if (count > 0) VersionControlServer.RaisePendingChangesChanged(this);
            return count;
        }

        /// <summary>Checks the changes in as one changeset; returns its number.</summary>
        public int CheckIn(PendingChange[] changes, string comment)
        {
            if (changes.Length == 0) return 0;
            var id = VersionControlServer.Commit(this, changes, comment);
            lock (_sync)
                foreach (var change in changes)
                {
                    _pendingChanges.Remove(change);
                    if (change.IsRename) _localVersions.Remove(change.SourceServerItem.ToLowerInvariant());
                    if (change.IsDelete) _localVersions.Remove(change.ServerItem.ToLowerInvariant());
                    else _localVersions[change.ServerItem.ToLowerInvariant()] = id;
                }
            VersionControlServer.RaisePendingChangesChanged(this);
            return id;
        }

        /// <summary>Gets the latest version of every mapped item that has no pending change; returns the number of items got.</summary>
        public int Get()
        {
            var latest = VersionControlServer.GetLatestChangesetId();
            var count = 0;
            foreach (var folder in Folders)
            {
                var serverItems = VersionControlServer.GetItems(folder.ServerItem, VersionSpec.Latest, RecursionType.Full, DeletedState.NonDeleted, ItemType.Any).Items;
                foreach (var item in serverItems)
                {
                    if (VersionControlServer.Canceled) return count;
                    var key = item.ServerItem.ToLowerInvariant();
                    if (LocalVersionOf(key) == item.ChangesetId || GetPendingChanges(item.ServerItem, RecursionType.None).Length > 0) continue;
                    var local = TryGetLocalItemForServerItem(item.ServerItem);
                    if (item.ItemType == ItemType.Folder) Directory.CreateDirectory(local);
                    else VersionControlServer.DownloadFile(item.ServerItem, new ChangesetVersionSpec(latest), local);
                    lock (_sync) _localVersions[key] = item.ChangesetId;
                    VersionControlServer.RaiseGetting(new GettingEventArgs { TargetLocalItem = local, ServerItem = item.ServerItem });
                    count++;
                }

                List<string> gone;
                lock (_sync) gone = _localVersions.Keys.Where(k => VersionControlPath.IsSubItem(k, folder.ServerItem) && VersionControlServer.GetItem(k, latest) == null).ToList();
                foreach (var key in gone)
                {
                    if (GetPendingChanges(key, RecursionType.None).Length > 0) continue;
                    var local = TryGetLocalItemForServerItem(key);
                    if (File.Exists(local)) File.Delete(local);
                    lock (_sync) _localVersions.Remove(key);
                    VersionControlServer.RaiseGetting(new GettingEventArgs { SourceLocalItem = local, ServerItem = key });
                    count++;
                }
            }
            return count;
        }

        private bool Pend(string localPath, ChangeType changeType, ItemType itemType, bool requireVersioned)
        {
            var full = Path.GetFullPath(localPath).TrimEnd(Path.DirectorySeparatorChar);
            var server = TryGetServerItemForLocalItem(full);
            if (server == null)
            {
                VersionControlServer.RaiseNonFatalError(new ExceptionEventArgs
                {
                    Failure = new Failure("ItemNotMappedException", $"{full} is not mapped in workspace {Name}.", SeverityType.Error, full)
                });
                return false;
            }
            if (requireVersioned != HasLocalVersion(server)) return false;
            lock (_sync)
            {
                var existing = _pendingChanges.FirstOrDefault(c => string.Equals(c.ServerItem, server, StringComparison.OrdinalIgnoreCase));
                if (existing != null)
                {
                    if (existing.ChangeType.HasFlag(changeType)) return false;
                    existing.ChangeType |= changeType;
                    return true;
                }
            }
            AddPending(new PendingChange { ChangeType = changeType, ItemType = itemType, LocalItem = full, ServerItem = server, Version = LocalVersionOf(server) });
            return true;
        }

        private void AddPending(PendingChange change)
        {
            lock (_sync) _pendingChanges.Add(change);
            VersionControlServer.RaiseNewPendingChange(change);
            VersionControlServer.RaisePendingChangesChanged(this);
        }

        private bool HasLocalVersion(string server) { lock (_sync) return _localVersions.ContainsKey(server.ToLowerInvariant()); }

        private int LocalVersionOf(string server) { lock (_sync) return _localVersions.TryGetValue(server.ToLowerInvariant(), out var v) ? v : 0; }

        private static bool InScope(string item, string scope, RecursionType recursion) =>
            recursion == RecursionType.None ? string.Equals(item.TrimEnd('/'), scope.TrimEnd('/'), StringComparison.OrdinalIgnoreCase)
            : recursion == RecursionType.Full ? VersionControlPath.IsSubItem(item, scope)
            : string.Equals(item, scope, StringComparison.OrdinalIgnoreCase) || string.Equals(VersionControlPath.GetFolderName(item), scope.TrimEnd('/'), StringComparison.OrdinalIgnoreCase);
    }
}
