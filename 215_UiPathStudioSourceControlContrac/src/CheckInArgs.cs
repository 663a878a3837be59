/*
 * Plain settable holder pairing the changes chosen for check-in with their commit message.
 */
namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public class CheckInArgs : ICheckInArgs
    {
        public IChange[] SelectedChanges { get; set; }

        public string CommitMessage { get; set; }
    }
}
