/*
 * Adds a commit message and a title to the changes a check-in dialog receives.
 */
namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public class CheckInDialogArgs : ChangesDialogArgs, ICheckInDialogArgs
    {
        public string CommitMessage { get; set; }

        public string Title { get; set; }
    }
}
