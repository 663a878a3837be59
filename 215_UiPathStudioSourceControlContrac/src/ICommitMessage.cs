/*
 * Commit message, which can only be read through this interface.
 */
namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public interface ICommitMessage
    {
        string CommitMessage { get; }
    }
}
