using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    /// <summary>
    /// The activities panel that ToolboxWindowService builds once and hands to the shell; its
    /// search box is focused through <c>GenericTreeView.FocusSearchControl()</c>.
    /// </summary>
    public partial class ToolboxControl : UserControl
    {
        public ToolboxControl()
        {
            InitializeComponent();
        }
    }
}
