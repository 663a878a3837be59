using System.IO;
using System.Linq;
using Microsoft.TeamFoundation.VersionControl.Client;
using UiPath.Studio.Plugin.Tfs.Interfaces;

namespace UiPath.Studio.Plugin.Tfs.Wrappers
{
    /// <summary>
    /// Forwards to a Workspace so callers depend only on IWorkspace.
    /// </summary>
    public class WorkspaceWrapper : IWorkspace
    {
        private readonly Workspace _workspace;
        private IVersionControlServer _versionControlServer;

        public WorkspaceWrapper(Workspace workspace)
        {
            _workspace = workspace;
        }

        public IVersionControlServer VersionControlServer =>
            _versionControlServer ?? (_versionControlServer = new VersionControlServerWrapper(_workspace.VersionControlServer));

        public PendingChange[] GetPendingChanges(string path) => _workspace.GetPendingChanges(path, RecursionType.None);

        public PendingChange[] GetPendingChanges(string path, RecursionType recursion) => _workspace.GetPendingChanges(path, recursion);

        public LocalVersion[][] GetLocalVersions(ItemSpec[] items, bool sortAscending = false) => _workspace.GetLocalVersions(items, sortAscending);

        public ItemSet GetVersionControlServerItems(ItemSpec item, VersionSpec version)
        {
            var serverItem = _workspace.TryGetServerItemForLocalItem(item.Item) ?? item.Item;
            return _workspace.VersionControlServer.GetItems(serverItem, version, item.RecursionType, DeletedState.NonDeleted, ItemType.Any);
        }

        public bool? IsLocalItemModified(PendingChange change)
        {
            if (change?.LocalItem == null || change.Version <= 0 || !File.Exists(change.LocalItem)) return null;
            var original = Path.GetTempFileName();
            try
            {
                _workspace.VersionControlServer.DownloadFile(change.ServerItem, new ChangesetVersionSpec(change.Version), original);
                return !File.ReadAllBytes(original).SequenceEqual(File.ReadAllBytes(change.LocalItem));
            }
            catch (VersionControlException)
            {
                return null;
            }
            finally
            {
                File.Delete(original);
            }
        }

        public void DownloadFile(string serverPath, VersionSpec version, string localFileName) =>
            _workspace.VersionControlServer.DownloadFile(serverPath, version, localFileName);

        public string TryGetServerItemForLocalItem(string localItem) => _workspace.TryGetServerItemForLocalItem(localItem);

        public string TryGetLocalItemForServerItem(string serverItem) => _workspace.TryGetLocalItemForServerItem(serverItem);

        public int Undo(PendingChange[] changes) => _workspace.Undo(changes);

        public int PendDelete(string[] paths, RecursionType recursion, LockLevel lockLevel, bool updateDisk) =>
            _workspace.PendDelete(paths, recursion, lockLevel, updateDisk);
    }
}
