// Stand-in for the Team Foundation version-control server client: the "server" is a local
// repository folder holding one sub-folder of file contents and one ".changeset" record per
// changeset; workspaces map server folders to local ones and keep pending changes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Common;

namespace Microsoft.TeamFoundation.VersionControl.Client
{
    public class VersionControlServer
    {
        private readonly object _sync = new object();
        private readonly string _root;
        private readonly List<Changeset> _changesets = new List<Changeset>();
        private readonly List<Workspace> _workspaces = new List<Workspace>();

        internal VersionControlServer(TfsTeamProjectCollection collection, string root)
        {
            TeamProjectCollection = collection;
            _root = root;
            if (Directory.Exists(root)) Load();
        }

        public event GettingEventHandler Getting;
        public event ExceptionEventHandler NonFatalError;
        public event OperationEventHandler OperationFinished;
        public event OperationEventHandler OperationStarting;
        public event WorkspaceEventHandler PendingChangesChanged;
        public event PendingChangeEventHandler NewPendingChange;
        public event CommitCheckinEventHandler CommitCheckin;
        public event PendingChangeEventHandler UndonePendingChange;
        public event ProcessingChangeEventHandler BeforeCheckinPendingChange;

        public string AuthorizedUser => Environment.UserName;
        public bool Canceled { get; set; }
        public TfsTeamProjectCollection TeamProjectCollection { get; }

        public Workspace CreateWorkspace(CreateWorkspaceParameters parameters)
        {
            EnsureAvailable();
            var workspace = new Workspace(this, parameters.WorkspaceName, parameters.OwnerName ?? AuthorizedUser,
                                          parameters.Folders ?? new WorkingFolder[0]);
            lock (_sync) _workspaces.Add(workspace);
            Workstation.Current.Add(new WorkspaceInfo(workspace));
            return workspace;
        }

        public Workspace GetWorkspace(string workspaceName, string workspaceOwner)
        {
            lock (_sync)
                return _workspaces.FirstOrDefault(w => string.Equals(w.Name, workspaceName, StringComparison.OrdinalIgnoreCase)
                                                       && (workspaceOwner == null || string.Equals(w.OwnerName, workspaceOwner, StringComparison.OrdinalIgnoreCase)));
        }

        public int GetLatestChangesetId()
        {
            EnsureAvailable();
            lock (_sync) return _changesets.Count == 0 ? 0 : _changesets.Max(c => c.ChangesetId);
        }

        public ItemSet GetItems(string path, VersionSpec version, RecursionType recursion, DeletedState deletedState, ItemType itemType)
        {
            EnsureAvailable();
            var id = ResolveVersion(version);
            lock (_sync)
            {
                var items = _changesets.Where(c => c.ChangesetId <= id).SelectMany(c => c.Changes)
                                       .Select(c => c.Item.ServerItem).Distinct(StringComparer.OrdinalIgnoreCase)
                                       .Where(p => Matches(p, path, recursion))
                                       .Select(p => GetItem(p, id))
                                       .Where(i => i != null && (itemType == ItemType.Any || i.ItemType == itemType))
                                       .OrderBy(i => i.ServerItem, StringComparer.OrdinalIgnoreCase).ToArray();
                return new ItemSet(items);
            }
        }

        /// <summary>Changesets that touch the path, newest first.</summary>
        public IEnumerable<Changeset> QueryHistory(QueryHistoryParameters parameters)
        {
            EnsureAvailable();
            lock (_sync)
                return _changesets.Where(c => c.Changes.Any(ch => Matches(ch.Item.ServerItem, parameters.Item, parameters.Recursion)))
                                  .OrderByDescending(c => c.ChangesetId)
                                  .Select(c => parameters.IncludeChanges ? c : new Changeset
                                  {
                                      ChangesetId = c.ChangesetId, Comment = c.Comment, CommitterDisplayName = c.CommitterDisplayName,
                                      CreationDate = c.CreationDate, Changes = new Change[0]
                                  }).ToList();
        }

        /// <summary>Pending changes of every workspace (null name and owner) under the items, local or server paths.</summary>
        public PendingSet[] QueryPendingSets(ItemSpec[] items, string workspaceName, string workspaceOwner)
        {
            EnsureAvailable();
            List<Workspace> workspaces;
            lock (_sync) workspaces = _workspaces.ToList();
            return workspaces.Where(w => (workspaceName == null || w.Name == workspaceName) && (workspaceOwner == null || w.OwnerName == workspaceOwner))
                             .Select(w => new PendingSet
                             {
                                 Name = w.Name, OwnerName = w.OwnerName,
                                 PendingChanges = items.SelectMany(i => w.GetPendingChanges(i.Item, i.RecursionType)).Distinct().ToArray()
                             })
                             .Where(s => s.PendingChanges.Length > 0).ToArray();
        }

        public void DownloadFile(string serverPath, VersionSpec version, string localFileName)
        {
            EnsureAvailable();
            var content = GetContentPath(serverPath, ResolveVersion(version));
            if (content == null || !File.Exists(content))
                throw new VersionControlException($"The item {serverPath} does not exist at the specified version {version.DisplayString}.");
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(localFileName)));
            File.Copy(content, localFileName, true);
        }

        internal void EnsureAvailable()
        {
            if (!Directory.Exists(_root))
                throw new TeamFoundationServiceUnavailableException($"The server at {TeamProjectCollection?.Uri} is not available.");
        }

        internal int ResolveVersion(VersionSpec version)
        {
            var latest = GetLatestChangesetId();
            if (!(version is ChangesetVersionSpec changeset)) return latest;
            if (changeset.ChangesetId > latest)
                throw new VersionControlException($"The version {version.DisplayString} does not exist: the latest changeset is {latest}.");
            return changeset.ChangesetId;
        }

        /// <summary>The item as it stands at the changeset, or null when it did not exist then.</summary>
        internal Item GetItem(string serverItem, int changesetId)
        {
            lock (_sync)
            {
                var last = _changesets.Where(c => c.ChangesetId <= changesetId)
                                      .SelectMany(c => c.Changes.Select(ch => (c.ChangesetId, ch)))
                                      .LastOrDefault(p => string.Equals(p.ch.Item.ServerItem, serverItem, StringComparison.OrdinalIgnoreCase));
                if (last.ch == null || last.ch.ChangeType.HasFlag(ChangeType.Delete)) return null;
                return new Item { ServerItem = last.ch.Item.ServerItem, ItemType = last.ch.Item.ItemType, ChangesetId = last.ChangesetId };
            }
        }

        internal string GetContentPath(string serverItem, int changesetId)
        {
            var item = GetItem(serverItem, changesetId);
            return item == null || item.ItemType != ItemType.File ? null : ContentPath(item.ChangesetId, item.ServerItem);
        }

        internal void RaiseNewPendingChange(PendingChange change) => NewPendingChange?.Invoke(this, new PendingChangeEventArgs(change));
        internal void RaiseUndone(PendingChange change) => UndonePendingChange?.Invoke(this, new PendingChangeEventArgs(change));
        internal void RaiseGetting(GettingEventArgs args) => Getting?.Invoke(this, args);
        internal void RaiseNonFatalError(ExceptionEventArgs args) => NonFatalError?.Invoke(this, args);
        internal void RaisePendingChangesChanged(Workspace workspace) => PendingChangesChanged?.Invoke(this, new WorkspaceEventArgs(workspace));

        internal int Commit(Workspace workspace, PendingChange[] changes, string comment)
        {
            EnsureAvailable();
            OperationStarting?.Invoke(this, new OperationEventArgs("CheckIn"));
            int id;
            lock (_sync)
            {
                id = (_changesets.Count == 0 ? 0 : _changesets.Max(c => c.ChangesetId)) + 1;
                var recorded = new List<Change>();
                foreach (var change in changes)
                {
                    BeforeCheckinPendingChange?.Invoke(this, new ProcessingChangeEventArgs(change));
                    if (change.IsRename)
                        recorded.Add(NewChange(change.SourceServerItem, change.ItemType, ChangeType.Delete | ChangeType.SourceRename));
                    if (!change.IsDelete && change.ItemType == ItemType.File)
                    {
                        var target = ContentPath(id, change.ServerItem);
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        File.Copy(change.LocalItem, target, true);
                    }
                    recorded.Add(NewChange(change.ServerItem, change.ItemType, change.ChangeType));
                }

                var changeset = new Changeset
                {
                    ChangesetId = id, Comment = comment, CommitterDisplayName = AuthorizedUser,
                    CreationDate = DateTime.Now, Changes = recorded.ToArray()
                };
                Save(changeset);
                _changesets.Add(changeset);
            }

            CommitCheckin?.Invoke(this, new CommitCheckinEventArgs(id, changes));
            OperationFinished?.Invoke(this, new OperationEventArgs("CheckIn"));
            return id;
        }

        private static Change NewChange(string serverItem, ItemType type, ChangeType changeType) =>
            new Change { Item = new Item { ServerItem = serverItem, ItemType = type }, ChangeType = changeType };

        private static bool Matches(string item, string scope, RecursionType recursion)
        {
            if (string.Equals(item, scope, StringComparison.OrdinalIgnoreCase) || scope == "$/" && recursion == RecursionType.Full) return true;
            if (recursion == RecursionType.None || !VersionControlPath.IsSubItem(item, scope)) return false;
            return recursion == RecursionType.Full
                   || string.Equals(VersionControlPath.GetFolderName(item), scope.TrimEnd('/'), StringComparison.OrdinalIgnoreCase);
        }

        private string ContentPath(int changesetId, string serverItem) =>
            Path.Combine(_root, changesetId.ToString(), serverItem.Substring(2).Replace('/', Path.DirectorySeparatorChar));

        // Record: author, creation ticks, number of changes, one "changeType|itemType|serverItem" line each, then the comment.
        private void Save(Changeset changeset)
        {
            var lines = new List<string> { changeset.CommitterDisplayName, changeset.CreationDate.Ticks.ToString(), changeset.Changes.Length.ToString() };
            lines.AddRange(changeset.Changes.Select(c => $"{(int)c.ChangeType}|{(int)c.Item.ItemType}|{c.Item.ServerItem}"));
            lines.Add(changeset.Comment ?? string.Empty);
            File.WriteAllText(Path.Combine(_root, changeset.ChangesetId + ".changeset"), string.Join("\n", lines));
        }

        private void Load()
        {
            foreach (var file in Directory.GetFiles(_root, "*.changeset"))
            {
                var lines = File.ReadAllText(file).Split('\n');
                var count = int.Parse(lines[2]);
                _changesets.Add(new Changeset
                {
                    ChangesetId = int.Parse(Path.GetFileNameWithoutExtension(file)),
                    CommitterDisplayName = lines[0],
                    CreationDate = new DateTime(long.Parse(lines[1])),
                    Changes = lines.Skip(3).Take(count).Select(l => l.Split(new[] { '|' }, 3))
                                   .Select(p => NewChange(p[2], (ItemType)int.Parse(p[1]), (ChangeType)int.Parse(p[0]))).ToArray(),
                    Comment = string.Join("\n", lines.Skip(3 + count))
                });
            }
            _changesets.Sort((a, b) => a.ChangesetId.CompareTo(b.ChangesetId));
        }
    }
}
