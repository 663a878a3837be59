/*
 * Check-in dialog arguments plus a flag for a merge in progress and a previous commit message.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.UI
{
    using SourceControl.Contracts.Interfaces;

    public class CommitDialogArgs
        : CheckInDialogArgs, ICommitDialogArgs
    {
        public bool IsInMerge { get; set; }
        
        public string PreviousCommitMessage { get; set; }
    }
}
