/*
 * Code-behind for the condition builder view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ConditionBuilder
{
    public partial class ConditionBuilderControl : UserControl
    {
        public ConditionBuilderControl()
        {
            InitializeComponent();
        }
    }
}
