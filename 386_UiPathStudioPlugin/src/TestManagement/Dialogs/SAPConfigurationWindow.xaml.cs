/*
 * Code-behind for the dialog RegisterCOMComponent shows to collect the connection IP; the
 * constructor only loads its XAML.
 */
using UiPath.Studio.App.Desktop.Windows;

namespace UiPath.Studio.Plugin.TestManagement.Dialogs
{
    /// <summary>
    /// Interaction logic for SAPConfigurationWindow.xaml
    /// </summary>
    public partial class SAPConfigurationWindow : BaseWindow
    {
        public SAPConfigurationWindow()
        {
            InitializeComponent();
        }
    }
}
