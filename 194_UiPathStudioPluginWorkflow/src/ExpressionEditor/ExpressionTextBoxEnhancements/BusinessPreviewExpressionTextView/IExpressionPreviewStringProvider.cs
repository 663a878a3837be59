using UiPath.Activities.Contracts.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.BusinessPreviewExpressionTextView
{
    /// <summary>
    /// Implement a format method for different UiPath Expression Tokens.
    /// </summary>
    public interface IExpressionPreviewStringProvider
    {
        /// <summary>
        /// Gets the preview string for the given expression which is guaranteed to be <see cref="UiPathExpression"/>.
        /// </summary>
        string GetPreviewFor(UiPathExpression tokenList);

        /// <summary>
        /// Names the brush used for the icon shown next to the preview.
        /// </summary>
        string IconBrushName { get; }
    }
}
