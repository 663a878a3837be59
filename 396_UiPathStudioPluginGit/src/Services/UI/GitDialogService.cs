/*
 * Opens the Git plugin's dialogs through the shared window factory, pairing each view model type
 * with its view. The branch, clone and remote dialogs take a ready view model. The commit and
 * signature dialogs build theirs from injected factories.
 */
using System;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Git.ViewModels;
using UiPath.Studio.Plugin.Git.Views;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using UiPath.Studio.SourceControl.Shared.ViewModels;
using UiPath.Studio.Plugin.Git.Interfaces.UI;
using UiPath.Studio.Plugin.Git.Interfaces.Core;

namespace UiPath.Studio.Plugin.Git.Services.UI
{
    public class GitDialogService : IGitDialogService
    {
        private readonly ISourceControlWindowFactory _windowFactory;
        private readonly Func<SignatureDialogViewModel> _signatureDialogViewModelFactory;
        /// <summary>
        /// Holds the GitCommitDialogViewModel factory passed to the constructor. Delegate
        /// covariance allows this assignment because GitCommitDialogViewModel converts to
        /// CommitDialogViewModel.
        /// </summary>
        private readonly Func<ICommitDialogArgs, CommitDialogViewModel> _commitDialogViewModelFactory;

        public GitDialogService(ISourceControlWindowFactory windowFactory,
                                Func<SignatureDialogViewModel> signatureDialogViewModelFactory,
                                Func<ICommitDialogArgs, GitCommitDialogViewModel> commitDialogViewModelFactory)
        {
            _windowFactory = windowFactory;
            _signatureDialogViewModelFactory = signatureDialogViewModelFactory;
            _commitDialogViewModelFactory = commitDialogViewModelFactory;
        }

        public IDialogResult ShowBranchesManagerDialog(BranchesManagerViewModel vm)
        {
            return _windowFactory.ShowDialog<BranchesManagerViewModel, BranchesManagerDialog>(vm);
        }

        public ICloneDialogResult ShowCloneDialog(CloneDialogViewModel vm)
        {
            return _windowFactory.ShowDialog<CloneDialogViewModel, CloneDialog>(vm);
        }

        public ICommitDialogResult ShowCommitDialog(ICommitDialogArgs args)
        {
            // A new commit view model is built from args on each call, so no view model instance
            // is reused between commit dialogs.
            return _windowFactory.ShowDialog<ICommitDialogResult, GitChangesDialog>(_commitDialogViewModelFactory(args));
        }

        public IDialogResult ShowRemotesManagerDialog(RemotesManagerViewModel vm)
        {
            return _windowFactory.ShowDialog<RemotesManagerViewModel, RemotesManagerDialog>(vm);
        }

        /// <summary>
        /// A fresh view model is created on each call and filled with the given name and email.
        /// Both default to null when the caller passes nothing.
        /// </summary>
        public ISignatureDialogResult ShowSignatureDialog(string userName = null, string email = null)
        {
            var vm = _signatureDialogViewModelFactory();
            vm.UserName = userName;
            vm.Email    = email;
            return _windowFactory.ShowDialog<ISignatureDialogResult, SignatureDialog>(vm);
        }
    }
}
