/*
 * Declares the plugin's modal dialogs for branches, cloning, commits, remotes and signatures; each
 * takes a view model or arguments and returns its own result type.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.UI
{
    using Studio.Contracts.Desktop;

    using ViewModels;

    public interface IGitDialogService
    {
        IDialogResult ShowBranchesManagerDialog(BranchesManagerViewModel vm);

        ICloneDialogResult ShowCloneDialog(CloneDialogViewModel vm);

        Core.ICommitDialogResult ShowCommitDialog(ICommitDialogArgs args);

        IDialogResult ShowRemotesManagerDialog(RemotesManagerViewModel vm);

        /// <summary>
        /// Both arguments default to null when the caller omits them.
        /// </summary>
        ISignatureDialogResult ShowSignatureDialog(string userName = null, string email = null);
    }
}
