/*
 * Code-behind for the date and time editor view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.DateTimeEditor
{
    public partial class DateTimeEditorControl : UserControl
    {
        public DateTimeEditorControl()
        {
            InitializeComponent();
        }
    }
}
