/*
 * Code-behind for the time span editor view, which only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TimeSpanEditor
{
    /// <summary>
    /// Interaction logic for TimeSpanEditorControl.xaml
    /// </summary>
    public partial class TimeSpanEditorControl : UserControl
    {
        public TimeSpanEditorControl()
        {
            InitializeComponent();
        }
    }
}
