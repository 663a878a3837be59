using System.Linq;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.SimpleExpressionTextView;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Business
{
    /// <summary>
    /// Shows a fixed preview text for expressions that exactly match a known dynamic replacement.
    /// </summary>
    internal class DynamicExpressionPreviewProvider : ExpressionPreviewProvider
    {
        public override ExpressionPreview GetPreviewFor(UiPathExpression expression)
        {
            // all static string to replace are now Dynamic strings so we want to preview them all in the same manner
            var staticStringToDynamicExpression = StaticStringToDynamicExpression.FilePathReplacements.FirstOrDefault(replacement => expression.RawExpression == replacement.DynamicExpression);
            // Null tells the caller this provider has no preview for the expression.
            if (staticStringToDynamicExpression != null)
            {

                return new SimpleExpressionPreview
                {
                    Preview = staticStringToDynamicExpression.PreviewValue
                };
            }

            return null;
        }
    }
}
