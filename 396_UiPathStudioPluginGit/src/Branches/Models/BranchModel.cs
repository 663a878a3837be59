using LibGit2Sharp;

namespace UiPath.Studio.Plugin.Git.Branches.Models
{
    /// <summary>
    /// What the plug-in keeps of a branch once the repository it was read from is closed.
    /// </summary>
    public class BranchModel
    {
        public string FriendlyName { get; set; }
        public string CanonicalName { get; set; }
        public bool IsRemote { get; set; }
        public string RemoteName { get; set; }
        public CommitModel Tip { get; set; }

        public static BranchModel Create(Branch branch)
        {
            return new BranchModel
            {
                FriendlyName = branch.FriendlyName,
                CanonicalName = branch.CanonicalName,
                IsRemote = branch.IsRemote,
                RemoteName = branch.RemoteName,
                Tip = branch.Tip.AsModel(),
            };
        }
    }
}
