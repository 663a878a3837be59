using LibGit2Sharp;

namespace UiPath.Studio.Plugin.Git.Branches.Models
{
    /// <summary>
    /// What the plug-in keeps of a remote once the repository it was read from is closed.
    /// </summary>
    public class RemoteModel
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public string PushUrl { get; set; }

        public static RemoteModel Create(Remote remote)
        {
            return new RemoteModel { Name = remote.Name, Url = remote.Url, PushUrl = remote.PushUrl };
        }
    }
}
