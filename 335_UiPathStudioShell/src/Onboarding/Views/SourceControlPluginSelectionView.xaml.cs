/*
 * Code-behind that loads the plugin selection layout as a wizard IPageControl page.
 */
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Shell.Onboarding.Views
{
    public partial class SourceControlPluginSelectionPage : System.Windows.Controls.UserControl, IPageControl
    {
        public SourceControlPluginSelectionPage()
        {
            InitializeComponent();
        }
    }
}
