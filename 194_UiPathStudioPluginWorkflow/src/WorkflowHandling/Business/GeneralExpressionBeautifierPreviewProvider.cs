using System.Linq;
using UiPath.Activities.Contracts;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.SimpleExpressionTextView;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Business
{
    /// <summary>
    /// Previews simple string expressions without quotes or a trailing ToString call.
    /// </summary>
    internal class GeneralExpressionBeautifierPreviewProvider : ExpressionPreviewProvider
    {
        private const string MethodCallPrefix = ".";
        private const string ToStringSuffix = "ToString";
        private const string FunctionCallSuffix = "()";
        /// <summary>
        /// Token form has no leading dot because the tokenizer yields the member name as its own
        /// token.
        /// </summary>
        private static string[] ToStringTokenVariations = { ToStringSuffix, $"{ToStringSuffix}{FunctionCallSuffix}" };
        private static string[] ToStringRawVariations = { $"{MethodCallPrefix}{ToStringSuffix}", $"{MethodCallPrefix}{ToStringSuffix}{FunctionCallSuffix}" };

        public override ExpressionPreview GetPreviewFor(UiPathExpression expression)
        {
            // this is used to show the preview for the BUSINESS Title field HintText
            // which is a unique way of working with strings / variables

            // expecting user previously dragged a string variable onto the field, and the Title field would then be something like: fileName.ToString
            // we only need to produce a preview in these cases, everything else is handled by duplicate expressions

            var rawExpression = expression.RawExpression;
            if (string.IsNullOrEmpty(rawExpression))
            {
                return null;
            }

            var tokens = expression.GetTokens().ToArray();

            // "123"
            var case1 = tokens.Length == 1 && IsStringLiteral(tokens[0]);
            // "123".ToString()
            var case2 = tokens.Length == 2 && IsStringLiteral(tokens[0]) && IsToString(tokens[1]);
            // Both cases show only the literal token's text, so "123".ToString() previews the same
            // as "123".
            if (case1 || case2)
            {
                return new SimpleExpressionPreview
                {
                    Preview = tokens[0].StringRepresentation
                };
            }

            // Fallback on the raw text: "fileName.ToString()" previews as "fileName". Ends at the
            // first match; ".ToString" is checked first, so "x.ToString()" reaches the second
            // variation.
            foreach (var variation in ToStringRawVariations)
            {
                if (rawExpression.EndsWith(variation))
                {
                    return new SimpleExpressionPreview
                    {
                        Preview = rawExpression.Substring(0, rawExpression.Length - variation.Length)
                    };
                }
            }
            return null;

            bool IsStringLiteral(FlatExpressionToken token)
            {
                return token.Type == TokenType.Literal && token.ExpressionType == typeof(string);
            }

            bool IsToString(FlatExpressionToken token)
            {
                return token.Type == TokenType.Text && ToStringTokenVariations.Contains(token.StringRepresentation);
            }
        }
    }
}
