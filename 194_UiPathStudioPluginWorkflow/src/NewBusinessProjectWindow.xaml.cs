/*
 * Code-behind for a project-creation dialog. The create button accepts and closes the dialog, and
 * the browse button only moves keyboard focus to the location text box. Toggling the advanced
 * workbook options re-centres the window vertically around its new height, without letting it move
 * above the top of the screen.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Entities.Desktop;
using WorkflowLocalizationResources = UiPath.Studio.Plugin.Workflow.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow
{
    public partial class NewBusinessProjectWindow : BaseWindow
    {
        public NewBusinessProjectWindow()
        {
            InitializeComponent();
        }

        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult must be set before Close so that the caller of ShowDialog receives
            // true.
            DialogResult = true;
            Close();
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e) => ProjectLocationTextBox.Focus();

        private void WorkbookOptionsView_UseAdvancedWorkbookOptionsChecked(object sender, bool state)
        {
            var currentHeight = ActualHeight;
            UpdateLayout();
            // The check is queued on the dispatcher so that it reads ActualHeight after the
            // pending layout pass has applied the new size.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ActualHeight != currentHeight)
                {
                    // This moves the window up by half of the height gained. For example, growing
                    // from 400 to 500 moves Top from 300 to 250. If Top would go negative, it is
                    // clamped to 0 below.
                    Top = Top - (ActualHeight - currentHeight) / 2;
                    if (Top < 0)
                    {
                        Top = 0;
                    }
                }
            }));
        }
    }
}
