/*
 * Dialog window that hosts an OffsetEditorControl and sizes itself to that content.
 */
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Editors;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.OffsetEditor
{
    internal class OffsetEditorWindow : ExpressionToolWindow
    {
        protected override bool ShouldSizeToContent => true;

        protected override object GetContent()
        {
            return new OffsetEditorControl();
        }
    }
}
