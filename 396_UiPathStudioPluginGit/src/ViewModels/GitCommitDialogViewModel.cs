/*
 * Extends the shared commit dialog with Git behaviour: an option to amend the previous commit, a
 * push-after-commit flag passed as the OK command parameter, and handling for merges. During a
 * merge the selected-changes check is skipped, so a commit can go ahead with nothing selected, and
 * if the dialog opens with no changes at all an info bar says so.
 */
using System.Linq;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Features;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Plugin.Git.Interfaces.UI;
using UiPath.Studio.SourceControl.Shared.ViewModels;
using Resources = UiPath.Studio.Plugin.Git.LocalizationResources.Resources;

namespace UiPath.Studio.Plugin.Git.ViewModels
{
    public class GitCommitDialogViewModel : CommitDialogViewModel, ICommitDialogResult
    {
        private readonly ICommitDialogArgs _commitArgs;
        private bool _amendPreviousCommit;

        public GitCommitDialogViewModel(ICommitDialogArgs args, ChangesDialogViewModelServices services)
            : base(args, services)
        {
            OkCommandCaption = Resources.Commit;
            Title = args?.Title ?? Resources.CommitDialogTitle;

            _commitArgs = args;
            // Amending is offered only when the caller supplied a non-empty previous commit
            // message.
            HasAmmend = !string.IsNullOrEmpty(args?.PreviousCommitMessage);
        }

        public bool AmendPreviousCommit
        {
            get => _amendPreviousCommit;
            set
            {
                // Acts only on a real change to true: the previous message is copied in only when
                // the message box is empty, and turning amend off leaves the current message as it
                // is.
                if (SetIfChanged(value, ref _amendPreviousCommit))
                {
                    if (value)
                    {
                        if (string.IsNullOrEmpty(CommitMessage))
                        {
                            CommitMessage = _commitArgs.PreviousCommitMessage;
                        }
                    }
                }
            }
        }

        public bool PushChanges { get; private set; }
        public bool HasAmmend { get; }

        protected override void OkCommand_Execute(object parameter)
        {
            // Any parameter that is not a bool leaves PushChanges at its previous value, which
            // starts as false.
            if (parameter is bool pushChanges)
            {
                PushChanges = pushChanges;
            }

            base.OkCommand_Execute(parameter);
        }

        protected override bool CheckHasSelectedChages()
        {
            // A merge can be committed even when no change is selected.
            if (_commitArgs.IsInMerge)
            {
		return true;    
	    }
            return base.CheckHasSelectedChages();
        }

        public override void OnShown()
        {
            base.OnShown();
            ShowEmptyMergeMessage();
        }

        private void ShowEmptyMergeMessage()
        {
            // Runs each time the dialog is shown; Infobar is null-checked, so without one the
            // message is skipped.
            if (_commitArgs.IsInMerge && !_args.Changes.Any())
            {
                Infobar?.ShowInfoBar(
                    new InfoBarMessage(
                        Resources.CommitMergeNoChanges,
                        actions: null, 
                        closeButton: true));
            }
        }
    }
}
