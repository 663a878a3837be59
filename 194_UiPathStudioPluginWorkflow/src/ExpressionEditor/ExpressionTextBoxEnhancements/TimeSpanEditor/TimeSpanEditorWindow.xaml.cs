/*
 * Tool window that hosts the time span editor control and sizes itself to that content.
 */
using System.Windows;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Editors;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TimeSpanEditor
{
    internal class TimeSpanEditorWindow : ExpressionToolWindow
    {
        protected override bool ShouldSizeToContent => true;

        protected override object GetContent() => new TimeSpanEditorControl();
    }
}
