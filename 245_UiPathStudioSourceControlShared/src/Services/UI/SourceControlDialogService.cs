/*
 * Opens the source-control dialogs modally. Each Show method either builds a view model from its
 * arguments through an injected factory delegate or takes a ready view model. It then hands that
 * view model and a view type to the window factory. The window factory blocks until the window
 * closes and returns the view model cast to the expected result interface, or null if the cast
 * fails. Check-in and undo share the ChangesDialog view but bind it to different view models.
 */
using System;
using System.Windows;
using UiPath.Studio.App.Desktop.Browser.ViewModels;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;
using UiPath.Studio.SourceControl.Shared.ViewModels;
using UiPath.Studio.SourceControl.Shared.ViewModels.StatusBarItems;
using UiPath.Studio.SourceControl.Shared.Views;

namespace UiPath.Studio.SourceControl.Shared.Services.UI
{

    /// <inheritdoc /> 
    public class SourceControlDialogService : ISourceControlDialogService
    {
        /// <summary>
        /// Each delegate turns dialog arguments into the view model that the matching window binds
        /// to; apart from these delegates and the window factory, the service holds no state.
        /// </summary>
        private readonly Func<ICheckInDialogArgs, CommitDialogViewModel> _commitDialogViewModelFactory;
        private readonly Func<ICredentialsDialogOptions, CredentialsDialogModel> _credentialsDialogViewModelFactory;
        private readonly Func<BrowserViewModel, RepoBrowserDialogViewModel> _repoBrowserViewModelFactory;
        private readonly Func<IUndoDialogArgs, UndoDialogViewModel> _undoDialogViewModelFactory;
        private readonly ISourceControlWindowFactory _windowFactory;

        public SourceControlDialogService(
            Func<ICheckInDialogArgs, CommitDialogViewModel> commitDialogViewModelFactory,
            Func<ICredentialsDialogOptions, CredentialsDialogModel> credentialsDialogViewModelFactory,
            Func<BrowserViewModel, RepoBrowserDialogViewModel> repoBrowserViewModelFactory,
            Func<IUndoDialogArgs, UndoDialogViewModel> undoDialogViewModelFactory,
            ISourceControlWindowFactory windowFactory
            )
        {
            _commitDialogViewModelFactory = commitDialogViewModelFactory;
            _credentialsDialogViewModelFactory = credentialsDialogViewModelFactory;
            _repoBrowserViewModelFactory = repoBrowserViewModelFactory;
            _undoDialogViewModelFactory = undoDialogViewModelFactory;
            _windowFactory = windowFactory;
        }

        public ICheckInDialogResult ShowCheckInDialog(ICheckInDialogArgs args)
        {
            return _windowFactory.ShowDialog<ICheckInDialogResult, ChangesDialog>(_commitDialogViewModelFactory(args));
        }

        /// <summary>
        /// When the caller passes no options, the factory receives null.
        /// </summary>
        public ICredentialsDialogResult ShowCredentialsDialog(ICredentialsDialogOptions options = null)
        {
            return _windowFactory.ShowDialog<ICredentialsDialogResult, CredentialsDialog>(
                _credentialsDialogViewModelFactory(options));
        }

        /// <summary>
        /// The returned result is discarded, so this call only blocks until the history window
        /// closes; the caller still holds the view model it passed in.
        /// </summary>
        public void ShowHistoryDialog(HistoryDialogViewModel vm)
        {
            _windowFactory.ShowDialog<Studio.Contracts.Desktop.IDialogResult, HistoryDialog>(vm);
        }

        public IRepoBrowserResult ShowRepoBrowser(BrowserViewModel browserViewModel, string title)
        {
            var browserDialog = _repoBrowserViewModelFactory(browserViewModel);
            // The title has to be set before the window factory is called, because that call
            // blocks until the dialog closes.
            browserDialog.Title = title;
            return _windowFactory.ShowDialog<IRepoBrowserResult, App.Desktop.Browser.Views.BrowserDialog>(browserDialog);
        }

        public IChangesSelectionDialogResult ShowUndoDialog(IUndoDialogArgs args)
        {
            return _windowFactory.ShowDialog<IChangesSelectionDialogResult, ChangesDialog>(
                _undoDialogViewModelFactory(args));
        }

        /// <summary>
        /// The caller supplies the checkout view model directly, so no factory is involved.
        /// </summary>
        public IUriCheckoutDialogResult ShowUriCheckoutDialog(UriCheckOutDialogViewModel vm)
        {
            return _windowFactory.ShowDialog<IUriCheckoutDialogResult, CheckOutDialog>(vm);
        }
    }
}
