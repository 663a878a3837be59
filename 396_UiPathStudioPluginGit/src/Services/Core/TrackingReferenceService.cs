/*
 * Sets the current branch to track the branch of the same name on a given remote, running the
 * update through the session's ExecuteAsync.
 */
namespace UiPath.Studio.Plugin.Git.Services.Core
{
    using System.Threading.Tasks;

    using Interfaces.Core;

    using LibGit2Sharp;

    public class TrackingReferenceService : ITrackingReferenceService
    {
        public async Task UpdateTrackingReference(IGitSession session, string remote)
        {
            await session.ExecuteAsync(r => UpdateTrackingReferenceInternal(r, remote));
        }

        private string FormatRemoteBranch(string branchName, string remote)
        {
            // Example: "main" and "origin" give "refs/remotes/origin/main".
            return "refs/remotes/" + remote + "/" + branchName;
        }

        private bool UpdateTrackingReferenceInternal(IRepository repository, string remote)
        {
            // SETTING: "branch.HEAD.remote" = remote
            // SETTING: "branch.HEAD.merge" = "refs/heads/HEAD"
            repository.Branches.Update(repository.Head, b =>
                {
                    b.Remote = remote;
                    // TrackedBranch takes the remote-tracking ref name, built from HEAD's short
                    // name.
                    b.TrackedBranch = FormatRemoteBranch(repository.Head.FriendlyName, remote);
                });

            // UpdateTrackingReference discards this value.
            return true;
        }
    }
}
