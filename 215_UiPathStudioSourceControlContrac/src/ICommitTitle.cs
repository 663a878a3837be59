/*
 * Commit title, which can be set here, unlike the message in ICommitMessage.
 */
namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public interface ICommitTitle
    {
        string Title { get; set; }
    }
}
