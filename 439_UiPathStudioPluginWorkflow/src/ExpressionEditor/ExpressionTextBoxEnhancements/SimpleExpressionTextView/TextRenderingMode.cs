/*
 * Chooses ExpressionText or HintText rendering; ExpressionText, being zero, is the default.
 */
using System.Activities.ExpressionParser;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.SimpleExpressionTextView
{
    public enum TextRenderingMode
    {
        ExpressionText,
        HintText
    }
}
