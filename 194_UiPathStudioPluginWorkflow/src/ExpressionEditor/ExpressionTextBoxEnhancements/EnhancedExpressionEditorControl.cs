/*
 * Abstract WPF UserControl base whose protected empty constructor lets only derived controls
 * create instances.
 */
using System.Windows.Controls;


namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements
{
    public abstract class EnhancedExpressionEditorControl : UserControl
    {
        protected EnhancedExpressionEditorControl()
        {
        }
    }
}
