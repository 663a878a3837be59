/*
 * Code-behind for a dialog window whose constructor only loads its XAML-defined content; all other
 * behavior lives in markup and bound data.
 */
using UiPath.Studio.App.Desktop.Windows;

namespace UiPath.Studio.Plugin.TestManagement.Dialogs
{
    /// <summary>
    /// Interaction logic for OpenOrCreateTestAutomationProjectWindow.xaml
    /// </summary>
    public partial class OpenOrCreateTestAutomationProjectWindow : BaseWindow
    {
        public OpenOrCreateTestAutomationProjectWindow()
        {
            InitializeComponent();
        }
    }
}
