/*
 * Makes sure the current branch has a remote and a tracked branch, asking the user to manage
 * remotes when no remote name is set.
 */
using System.Threading.Tasks;
using LibGit2Sharp;
using UiPath.Studio.Plugin.Git.Branches.Models;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Plugin.Git.Interfaces.UI;

namespace UiPath.Studio.Plugin.Git.Services.UI
{
    public class EnsureTrackingReferenceWizard : IEnsureTrackingReferenceWizard
    {
        private readonly IManageRemotesService _manageRemotesService;
        private readonly ITrackingReferenceService _trackingReferenceService;

        public EnsureTrackingReferenceWizard(IManageRemotesService manageRemotesService, ITrackingReferenceService trackingReferenceService)
        {
            _manageRemotesService = manageRemotesService;
            _trackingReferenceService = trackingReferenceService;
        }

        public async Task<bool> EnsureTrackingReference(IGitSession session)
        {
            // Both values are null when the repository has no head.
            var (remote, tracking) = await session.ExecuteAsync(r => GetTrackingInformation(r));
            if (!string.IsNullOrEmpty(remote) && tracking != null)
            {
                return true;
            }

            // If a remote is known but no tracked branch is, the prompt is skipped and only the
            // tracking reference is set.
            if (string.IsNullOrWhiteSpace(remote))
            {
                remote = await _manageRemotesService.ManageRemoteAsync(session);
            }

            // A blank result from the prompt means no remote was given, so the caller gets false
            // and no tracking reference is set.
            if (string.IsNullOrWhiteSpace(remote))
            {
                return false;
            }

            await _trackingReferenceService.UpdateTrackingReference(session, remote);
            return true;
        }

        private (string RemoteName, BranchModel TrackingReference) GetTrackingInformation(IRepository repository)
        {
            var head = repository.Head;
            return (head?.RemoteName, head?.TrackedBranch.AsModel());
        }
    }
}
