/*
 * Base for wizards that report an out-of-date project and offer to get the latest version.
 * Subclasses decide which exceptions they can handle and may override the reason text. Handle
 * shows an OK/Cancel box with the exception attached, and runs get latest on the provider's
 * working folder only when OK is chosen.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;

namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    public abstract class ItemExistsErrorWizardBase : IItemExistsErrorWizard
    {
        private readonly IGetLatestUiService _getLatestUiService;
        private readonly IMessageBoxService _messageBoxService;

        /// <summary>
        /// Subclasses decide here which exceptions this wizard accepts.
        /// </summary>
        public abstract bool CanHandle(Exception ex);

        protected ItemExistsErrorWizardBase(IGetLatestUiService getLatestUiService, IMessageBoxService messageBoxService)
        {
            _messageBoxService = messageBoxService;
            _getLatestUiService = getLatestUiService;
        }

        /// <summary>
        /// The default reason is the generic out-of-date message, and overrides can tailor it to
        /// the exception.
        /// </summary>
        public virtual string GetReason(Exception ex)
        {
            return Resources.ProjectOutOfDate;
        }

        public async Task<bool> Handle(ISourceControlProvider sourceControl, Exception ex, string title = null)
        {
            var question = string.Format(Resources.UpdateProjectQuestion, GetReason(ex));
            // The title falls back to the provider's display name, and the OK button is captioned
            // as the get-latest action.
            var hasAnswer = _messageBoxService.GetBuilder(question,
                title ?? sourceControl.DisplayName)
                .WithImage(MessageBoxImage.Hand)
                .WithCopyToClipboardCommand()
                .WithException(ex)
                .WithButtonSet(MessageBoxButton.OKCancel, new MessageBoxButtonCaptions { Ok = Resources.GetLatestVersion })
                .Show();
            // Only an explicit OK returns true. Cancel or closing the box gives false or null, so
            // no update happens.
            if (hasAnswer == true)
            {
                await _getLatestUiService.GetLatestAsync(sourceControl.WorkingFolder);
                return true;
            }

            return false;
        }
    }
}
