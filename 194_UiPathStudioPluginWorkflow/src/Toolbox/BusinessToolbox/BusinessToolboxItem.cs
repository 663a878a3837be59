/*
 * Code-behind for a toolbox item user control that only loads its XAML layout when it is
 * constructed.
 */
using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.Toolbox.BusinessToolbox
{
    /// <summary>
    /// Interaction logic for BusinessToolboxItem.xaml
    /// </summary>
    public partial class BusinessToolboxItem : UserControl
    {
        public BusinessToolboxItem()
        {
            this.InitializeComponent();
        }
    }
}
