/*
 * Lets the user choose a repository through the shared browser view model and reports the choice
 * as Url. OK stays disabled until the browser has a non-blank selected path. Its enabled state is
 * checked again whenever the browser's selected item changes, and that subscription is removed
 * when the dialog closes.
 */
using System.ComponentModel;
using System.Windows;
using UiPath.Studio.App.Desktop.Browser.ViewModels;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.ViewModels
{
    public class RepoBrowserDialogViewModel : BrowserDialogViewModel, IRepoBrowserResult
    {
        public RepoBrowserDialogViewModel(
            BrowserViewModel browserViewModel,
            ICommandFactory commandFactory) : base(browserViewModel, commandFactory)
        {
            Browser.PropertyChanged += Browser_PropertyChanged;
        }

        public string Url { get; private set; }

        /// <summary>
        /// A blank path disables OK before any condition from the base class is considered.
        /// </summary>
        protected override bool OkCommand_CanExecute(object parameter)
        {
            if (string.IsNullOrWhiteSpace(Browser.SelectedPath))
            {
                return false;
            }

            return base.OkCommand_CanExecute(parameter);
        }

        protected override void OkCommand_Execute(object parameter)
        {
            // Copied before the base OK handling runs; Url stays null if OK never executes.
            Url = Browser.SelectedPath;
            base.OkCommand_Execute(parameter);
        }

        protected override void OnClosingInternal(bool? dialogResult)
        {
            // Detaching here stops the browser from keeping this dialog alive through its event
            // handler.
            Browser.PropertyChanged -= Browser_PropertyChanged;

            base.OnClosingInternal(dialogResult);
        }

        private void Browser_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Listens for SelectedItem changes but tests SelectedPath, so the OK state is
            // re-evaluated each time the selection moves.
            if (e.PropertyName == nameof(Browser.SelectedItem))
            {
                OkCommand?.RaiseCanExecuteChanged();
            }
        }
    }
}
