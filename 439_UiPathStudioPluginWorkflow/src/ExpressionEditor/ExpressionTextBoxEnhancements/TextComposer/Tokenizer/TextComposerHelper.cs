/*
 * Reads a property's argument expression as composer marker text. A VisualBasicValue goes through
 * the parser, and its whole text is wrapped in one marker when it isn't a string.Format call. A
 * string literal is quoted and unescaped. Any other case gives null.
 */
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using Microsoft.VisualBasic.Activities;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer.Tokenizer
{
    internal static class TextComposerHelper
    {
        public static string GetContentWithPlaceHolders(ModelProperty underlyingProperty, TextComposerExpressionParser parser)
        {
            var expression = (underlyingProperty.ComputedValue as Argument)?.Expression;
            if (expression == null)
                return null;

            if (TypeExtensions.IsSubclassOfRawGeneric(expression.GetType(), typeof(VisualBasicValue<>)))
            {
                var expressionText = (expression as ITextExpression)?.ExpressionText;
                return parser.ToStringWithPlaceholders(expressionText) ?? ComposerExpressionParserHelper.WrapWithExpressionPlaceholder(expressionText);
            }

            if (expression is Literal<string> literal)
                return parser.Tokenizer.UnescapeStringLiteral("\"" + literal.Value + "\"");

            return null;
        }
    }
}
