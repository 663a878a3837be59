/*
 * Handles the changes dialog: checking or unchecking CheckInWnd asks the window behaviour to
 * re-evaluate its commands, so commands that depend on that state update at once.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using UiPath.Studio.App.Desktop.Windows;

namespace UiPath.Studio.SourceControl.Shared.Views
{
    public partial class ChangesDialog : BaseWindow, IThemeIconsClient
    {
        public ChangesDialog()
        {
            InitializeComponent();
        }

        private void CheckInWnd_Checked(object sender, RoutedEventArgs e)
        {
            _windowBehavior.InvalidateCommands();
        }

        private void CheckInWnd_Unchecked(object sender, RoutedEventArgs e)
        {
            _windowBehavior.InvalidateCommands();
        }
    }
}
