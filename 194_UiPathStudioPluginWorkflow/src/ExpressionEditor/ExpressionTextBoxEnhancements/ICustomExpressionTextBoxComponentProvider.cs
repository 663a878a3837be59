/*
 * Given the native expression activity editor, supplies either an enhanced editor control or a
 * decorator control for it.
 */
using System.Activities.Presentation.Expressions;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements
{
    public interface ICustomExpressionTextBoxComponentProvider
    {
        EnhancedExpressionEditorControl GetEnhancedEditorFor(ExpressionActivityEditor nativeEditor);

        ExpressionEditorDecoratorControl GetEditorDecoratorFor(ExpressionActivityEditor nativeEditor);
    }
}
