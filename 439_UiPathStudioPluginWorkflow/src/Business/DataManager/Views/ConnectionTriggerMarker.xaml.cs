/*
 * Code-behind for a WPF user control with no logic beyond loading its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.Business.DataManager.Views
{
    public partial class ConnectionTriggerMarker : UserControl
    {
        public ConnectionTriggerMarker()
        {
            InitializeComponent();
        }
    }
}
