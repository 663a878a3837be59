/*
 * Hosts the date/time editor control in a tool window that sizes itself to its content.
 */
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Editors;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.DateTimeEditor
{
    public class DateTimeEditorWindow : ExpressionToolWindow
    {
        protected override object GetContent()
        {
            return new DateTimeEditorControl();
        }

        protected override bool ShouldSizeToContent => true;
    }
}
