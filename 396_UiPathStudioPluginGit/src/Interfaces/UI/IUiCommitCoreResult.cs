/*
 * Holds a commit outcome: whether there was nothing to commit, plus the nullable dialog result.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.UI
{
    public interface IUiCommitCoreResult
    {
        bool NothingToCommit { get; set; }

        bool? DialogResult { get; set; }
    }
}
