/*
 * Code-behind for the license confirmation dialog: it picks an owner window and closes with a true
 * result when Accept is clicked.
 */
using System.Linq;
using System.Windows;
using UiPath.PackageExplorer.UI.ViewModels.Interfaces;

namespace UiPath.PackageExplorer.UI.Views
{
    public partial class NuGetLicenseConfirmationWindow
    {
        public NuGetLicenseConfirmationWindow()
        {
            this.InitializeComponent();
            
            // The owner falls back from the active window, to an open ExplorerWindow, to the
            // application's main window.
            this.Owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
            if (this.Owner == null)
            {
                this.Owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x is ExplorerWindow);
            }
            if (this.Owner == null)
            {
                this.Owner = Application.Current.MainWindow;
            }
        }

        private void AcceptButton_Click(object sender, RoutedEventArgs e)
        {
            // In WPF, setting DialogResult on a modal window closes it and makes ShowDialog return
            // true.
            this.DialogResult = true;
        }
    }
}
