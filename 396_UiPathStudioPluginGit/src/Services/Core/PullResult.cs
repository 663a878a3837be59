/*
 * Adds to the touched paths whether the remote branch was missing and the rebase outcome.
 */
using UiPath.Studio.Plugin.Git.Interfaces.Core;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    public class PullResult : OperationResult, IPullResult
    {
        public bool RemoteBranchNotFound { get; set; }
        public IRebaseOperationResult RebaseResult { get; set; }
    }
}
