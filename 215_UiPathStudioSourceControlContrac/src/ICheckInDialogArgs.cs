namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// What the check-in dialog opens with: the changes, a proposed commit message and a title.
    /// </summary>
    public interface ICheckInDialogArgs : IChangesDialogArgs, ICommitMessage, ICommitTitle
    {
    }
}
