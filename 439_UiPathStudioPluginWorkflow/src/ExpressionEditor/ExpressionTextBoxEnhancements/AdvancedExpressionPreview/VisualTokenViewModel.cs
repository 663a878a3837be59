/*
 * Holds a visual token's raw expression, its displayed preview text and an optional icon URI.
 */
namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.AdvancedExpressionPreview
{
    public class VisualTokenViewModel
    {
        public string UnderlyingRawText { get; set; }

        public string Text { get; set; }

        public string IconBrushUri { get; set; }
    }
}
