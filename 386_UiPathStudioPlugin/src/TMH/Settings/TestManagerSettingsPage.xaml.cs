/*
 * Code-behind that forwards user actions on the settings page to its view model: Connect and
 * Disconnect buttons, and an autocomplete box where typing starts a project search. Escape closes
 * the popup, empties the box and refocuses it. Choosing a loader or "more" placeholder clears the
 * text so the placeholder is not inserted. Errors from Connect appear in a message box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Editors;
using UiPath.Studio.Plugin.TMH.Controls;
using UiPath.Studio.Plugin.TMH.Services;
using UiPath.Studio.Plugin.TMH.Utils;

namespace UiPath.Studio.Plugin.TMH.Settings
{
    public partial class TestManagerSettingsPage : UserControl
    {
        private readonly TestManagerSettingsViewModel _viewModel;

        public TestManagerSettingsPage(TestManagerSettingsViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
        }

        private void AutoCompleteBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                ClearSearch(sender as AutoCompleteBox);
                e.Handled = true;
            }
        }

        private void AutoCompleteBox_SuggestionChosen(object sender, AutoCompleteBoxEventArgs e)
        {
            if (e.Item != null)
            {
                if (e.Item is AutoCompleteBoxMoreItem ||
                e.Item is AutoCompleteBoxLoaderItem)
                {
                    // Placeholders are not real projects, so nulling the text keeps them out of
                    // the box.
                    e.Text = null;
                }
            }
        }

        private void ClearSearch(AutoCompleteBox sender)
        {
            sender.IsPopupOpen = false;
            sender.Text = string.Empty;
            sender.Focus();
        }

        private void TMHProjectAutoCompleteBox_TextChanged(object sender, AutoCompleteBoxEventArgs e)
        {
            // Only user typing starts a search; text set in code, such as a chosen suggestion,
            // does not.
            if (e.Reason == AutoCompleteBoxChangeReason.User)
            {
                _viewModel.SearchProjectsTextChanged();
            }
        }

        private async void Connect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The catch stops a failed Connect from escaping this async void handler.
                await _viewModel.Connect();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Disconnect_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Disconnect();
        }
    }
}
