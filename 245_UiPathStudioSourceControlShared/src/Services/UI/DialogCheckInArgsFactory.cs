using System;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;

namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    public class DialogCheckInArgsFactory : IDialogCheckInArgsFactory
    {
        private readonly ISourceControlDialogService _dialogService;
        private readonly IMessageBoxService _messageBoxService;

        public DialogCheckInArgsFactory(ISourceControlDialogService dialogService, IMessageBoxService messageBoxService)
        {
            _dialogService = dialogService;
            _messageBoxService = messageBoxService;
        }

        /// <summary>
        /// It can return null in two cases: the diff dialog does not have any changes to do or the user canceled it.
        /// Keep in mind that we lose the detail about whether the user is canceling the check-in or when there are no changes anyway
        /// </summary>
        public ICheckInArgs Create(IChange[] allChanges, ICheckInCommandArgs args = null)
        {
            return ShowSelectChangesDialog(allChanges, args);
        }

        private ICheckInArgs ShowSelectChangesDialog(IChange[] allChanges, ICheckInCommandArgs args = null)
        {
            // With no changes the dialog is never shown; ThrowOnNoChanges takes precedence over
            // the message box.
            if (allChanges.Length == 0)
            {
                if (args != null && args.ThrowOnNoChanges)
                {
                    throw new NoChangesException();
                }

                // A null args counts as not suppressing, so the information box is shown.
                if (args == null || !args.SurpressFeedbackOnNoChanges)
                {
                    _messageBoxService.ShowInformation(Resources.ProjectHasNoChanges);
                }
                return null;
            }

            var dialogArgs = new CheckInDialogArgs {Changes = allChanges, CommitMessage = args?.CommitMessage, Title = args?.Title};
            var result = _dialogService.ShowCheckInDialog(dialogArgs);
            var dialogResult = result?.DialogResult;
            // A null or false dialog result is a cancel: it throws under ThrowOnCancel and gives
            // null otherwise.
            if (dialogResult != true)
            {
                if (args != null && args.ThrowOnCancel)
                {
                    throw new OperationCanceledException();
                }
                return null;
            }

            return result;
        }
    }
}
