/*
 * Check-in arguments extended with two commit flags: amend the previous commit, and push
 * afterwards.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
    using SourceControl.Contracts.Interfaces;

    public class CommitArgs : CheckInArgs, ICommitArgs
    {
        public bool AmendPreviousCommit { get; set; }

        public bool PushChanges { get; set; }
    }
}
