/*
 * Code-behind whose constructor only loads the window's XAML layout; no other logic is defined in
 * this class.
 */
using UiPath.Studio.App.Desktop.Windows;

namespace UiPath.Studio.Plugin.TestManagement.Dialogs
{
    /// <summary>
    /// Interaction logic for WaitForSolmanWindow.xaml
    /// </summary>
    public partial class WaitForSolmanWindow : BaseWindow
    {
        public WaitForSolmanWindow()
        {
            InitializeComponent();
        }
    }
}
