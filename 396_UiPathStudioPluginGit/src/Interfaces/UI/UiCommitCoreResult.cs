/*
 * Commit UI outcome: whether there was nothing to commit, and the nullable dialog result.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.UI
{
    public sealed class UiCommitCoreResult : IUiCommitCoreResult
    {
        public bool NothingToCommit { get; set; }

        public bool? DialogResult { get; set; }
    }
}
