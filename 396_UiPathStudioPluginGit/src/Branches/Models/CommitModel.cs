using LibGit2Sharp;

namespace UiPath.Studio.Plugin.Git.Branches.Models
{
    /// <summary>
    /// What the plug-in keeps of a commit once the repository it was read from is closed.
    /// </summary>
    public class CommitModel
    {
        public ObjectId Id { get; set; }
        public string MessageShort { get; set; }
        public Signature Author { get; set; }

        public static CommitModel Create(Commit commit)
        {
            return new CommitModel { Id = commit.Id, MessageShort = commit.MessageShort, Author = commit.Author };
        }
    }
}
