/*
 * Code-behind for the create-test-case dialog. It binds the view model as DataContext and closes
 * the window when the view model's Completed event reports success or failure. Escape pressed
 * inside a search box only clears that box, while Escape elsewhere asks the view model to
 * TryCancel. The title-bar context menu is suppressed.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Editors;
using ActiproSoftware.Windows.Themes;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Plugin.TMH.Controls;
using UiPath.Studio.Plugin.TMH.Utils;
using UiPath.Studio.Plugin.TMH.ViewModels;

namespace UiPath.Studio.Plugin.TMH.Dialogs
{
    public partial class CreateTestManagerTestcaseWindow
    {
        private readonly CreateTestManagerTestCaseViewModel _viewModel;

        public CreateTestManagerTestcaseWindow(CreateTestManagerTestCaseViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            this.DataContext = viewModel;
            this.KeyDown += Window_KeyDown;
            _viewModel.Completed += ViewModelCompleted;

            // Cancelling this request stops the title bar from showing its context menu.
            WindowChrome.GetChrome(this).TitleBarContextMenuRequested += (s, e) => { e.Cancel = true; };
        }

        private void AutoCompleteBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Escape here clears only the search box. Window_KeyDown skips TryCancel for keys
            // coming from a search box, so the dialog stays open.
            if (e.Key == Key.Escape)
            {
                ClearSearch(sender as AutoCompleteBox);
                e.Handled = true;
            }
        }

        private void AutoCompleteBox_SuggestionChosen(object sender, AutoCompleteBoxEventArgs e)
        {
            // The "more" and loader entries are placeholders, not real choices, so choosing one
            // leaves the box text unset.
            if (e.Item != null && e.Item is AutoCompleteBoxMoreItem or AutoCompleteBoxLoaderItem)
            {
                e.Text = null;
            }
        }

        private void ClearSearch(AutoCompleteBox sender)
        {
            // The popup is closed, the text emptied, and focus returned to the box so that typing
            // can continue there.
            sender.IsPopupOpen = false;
            sender.Text = string.Empty;
            sender.Focus();
        }

        private void TMHProjectAutoCompleteBox_TextChanged(object sender, AutoCompleteBoxEventArgs e)
        {
            // A new project search starts only for changes whose Reason is the enum's default
            // value; changes with any other reason are ignored.
            if (e.Reason == default(AutoCompleteBoxChangeReason))
            {
                _viewModel.SearchProjectsTextChanged();
            }
        }

        private void ViewModelCompleted(object sender, CompletedEventArgs ev)
        {
            // The view model's outcome becomes the dialog result, so the caller of ShowDialog sees
            // true or false.
            DialogResult = ev.IsSuccessful;
            Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape cancels only when no handler has already marked it handled and the key did
            // not come from inside an auto-complete box.
            if (!e.Handled && e.Key == Key.Escape && FindAutoCompleteBox(e.OriginalSource) == null)
            {
                _viewModel.TryCancel();
            }
        }

        private static AutoCompleteBox FindAutoCompleteBox(object source)
        {
            var current = source as DependencyObject;
            while (current != null && current is not AutoCompleteBox)
            {
                // Visual elements are walked up the visual tree and others up the logical tree,
                // until an AutoCompleteBox or the root (null) is reached.
                current = current is Visual ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current);
            }
            return current as AutoCompleteBox;
        }
    }
}
