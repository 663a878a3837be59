/*
 * Code-behind for a WPF user control whose constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.Business.DataManager.Views
{
    public partial class OrchestratorLinkButton : UserControl
    {
        public OrchestratorLinkButton() => InitializeComponent();
    }
}
