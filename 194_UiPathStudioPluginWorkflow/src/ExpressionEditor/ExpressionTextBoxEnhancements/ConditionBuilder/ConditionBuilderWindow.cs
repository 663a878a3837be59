/*
 * Hosts the condition builder control in a tool window with a fixed starting size of 500 by 300.
 */
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Editors;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ConditionBuilder
{
    public class ConditionBuilderWindow : ExpressionToolWindow
    {
        protected override object GetContent()
        {
            return new ConditionBuilderControl();
        }

        protected override int DesiredWidth => 500;
        protected override int DesiredHeight => 300;
    }
}
