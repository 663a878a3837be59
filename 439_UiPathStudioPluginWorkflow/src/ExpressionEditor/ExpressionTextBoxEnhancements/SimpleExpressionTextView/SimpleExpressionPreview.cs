/*
 * A plain-text expression preview whose text and icon URI are both settable.
 */
using UiPath.Activities.Contracts.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.SimpleExpressionTextView
{
    public class SimpleExpressionPreview : ExpressionPreview
    {
        public override string Preview { get; set; }
        public override string IconBrushUri { get; set; }
    }
}
