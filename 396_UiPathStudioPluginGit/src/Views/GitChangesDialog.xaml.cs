/*
 * Window code-behind whose only logic is making the window behavior re-evaluate its commands
 * whenever the CheckInWnd toggle changes.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Plugin.Git.LocalizationResources;
using UiPath.Studio.Plugin.Git.ViewModels;
using UiPath.Studio.SourceControl.Shared.Views;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Git.Views
{
    public partial class GitChangesDialog : BaseWindow, IThemeIconsClient
    {
        public GitChangesDialog()
        {
            InitializeComponent();
        }

        private void CheckInWnd_Checked(object sender, RoutedEventArgs e)
        {
            // Checked and unchecked trigger the same refresh, so the enabled states follow either
            // value.
            _windowBehavior.InvalidateCommands();
        }

        private void CheckInWnd_Unchecked(object sender, RoutedEventArgs e)
        {
            _windowBehavior.InvalidateCommands();
        }
    }
}
