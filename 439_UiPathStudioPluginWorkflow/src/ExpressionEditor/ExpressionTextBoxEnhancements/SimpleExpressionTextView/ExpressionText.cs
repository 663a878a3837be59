/*
 * Holds an expression's display text, its rendering mode and an optional validation error.
 */
namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.SimpleExpressionTextView
{
    public class ExpressionText
    {
        public TextRenderingMode RenderingMode { get; private set; }
        public string Text { get; private set; }
        public bool IsValid { get; private set; }
        public string ValidationError { get; private set; }

        public ExpressionText(string text, TextRenderingMode mode, string validationError = null)
        {
            RenderingMode = mode;
            Text = text;
            ValidationError = validationError;
            // Only a null error counts as valid; an empty error string marks the text as invalid.
            IsValid = validationError == null;
        }
    }
}
