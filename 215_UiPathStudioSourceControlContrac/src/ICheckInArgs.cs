namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// What a check-in commits: the changes the user selected and the commit message.
    /// </summary>
    public interface ICheckInArgs : IChangesSelection, ICommitMessage
    {
    }
}
