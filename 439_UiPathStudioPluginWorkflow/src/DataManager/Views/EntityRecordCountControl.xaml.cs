/*
 * Code-behind for a WPF user control whose constructor just loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.DataManager.Views
{
    public partial class EntityRecordCountControl : UserControl
    {
        public EntityRecordCountControl() => InitializeComponent();
    }
}
