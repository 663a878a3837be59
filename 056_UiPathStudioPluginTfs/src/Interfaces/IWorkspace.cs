using Microsoft.TeamFoundation.VersionControl.Client;

namespace UiPath.Studio.Plugin.Tfs.Interfaces
{
    public interface IWorkspace
    {
        IVersionControlServer VersionControlServer { get; }

        PendingChange[] GetPendingChanges(string path);

        PendingChange[] GetPendingChanges(string path, RecursionType recursion);

        LocalVersion[][] GetLocalVersions(ItemSpec[] items, bool sortAscending = false);

        ItemSet GetVersionControlServerItems(ItemSpec item, VersionSpec version);

        /// <summary>
        /// Whether the local file differs from the version the change was pended against; null
        /// when that can't be told.
        /// </summary>
        bool? IsLocalItemModified(PendingChange change);

        void DownloadFile(string serverPath, VersionSpec version, string localFileName);

        string TryGetServerItemForLocalItem(string localItem);

        string TryGetLocalItemForServerItem(string serverItem);

        int Undo(PendingChange[] changes);

        int PendDelete(string[] paths, RecursionType recursion, LockLevel lockLevel, bool updateDisk);
    }
}
