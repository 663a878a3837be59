using LibGit2Sharp;

namespace UiPath.Studio.Plugin.Git.Branches.Models
{
    /// <summary>
    /// Snapshots of repository objects; null stays null.
    /// </summary>
    public static class ModelExtensions
    {
        public static CommitModel AsModel(this Commit commit) => commit == null ? null : CommitModel.Create(commit);

        public static BranchModel AsModel(this Branch branch) => branch == null ? null : BranchModel.Create(branch);

        public static RemoteModel AsModel(this Remote remote) => remote == null ? null : RemoteModel.Create(remote);
    }
}
