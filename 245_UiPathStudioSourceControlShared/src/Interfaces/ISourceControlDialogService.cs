/*
 * Shows the source control dialogs for URI checkout, check-in, history, undo, repository browsing
 * and credentials. Each takes a view model or an argument object. Every method except the history
 * dialog returns a result object for the caller to inspect.
 */
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.ViewModels;
using UiPath.Studio.App.Desktop.Browser.ViewModels;

namespace UiPath.Studio.SourceControl.Shared.Interfaces
{
    public interface ISourceControlDialogService
    {
        IUriCheckoutDialogResult ShowUriCheckoutDialog(UriCheckOutDialogViewModel vm);

        ICheckInDialogResult ShowCheckInDialog(ICheckInDialogArgs args);

        void ShowHistoryDialog(HistoryDialogViewModel vm);

        IChangesSelectionDialogResult ShowUndoDialog(IUndoDialogArgs args);

        IRepoBrowserResult ShowRepoBrowser(BrowserViewModel browserViewModel, string title);

        /// <summary>
        /// Options may be omitted, in which case null is passed.
        /// </summary>
        ICredentialsDialogResult ShowCredentialsDialog(ICredentialsDialogOptions options = null);
    }
}
