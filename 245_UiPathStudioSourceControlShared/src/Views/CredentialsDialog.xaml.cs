/*
 * Handles the credentials dialog window, which only loads its markup.
 */
using UiPath.Studio.App.Desktop.Windows;

namespace UiPath.Studio.SourceControl.Shared.Views
{
    public partial class CredentialsDialog: BaseWindow
    {
        public CredentialsDialog() => InitializeComponent();
    }
}
