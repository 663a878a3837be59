/*
 * Reads the current value of a property to seed the calculation composer. The value must be an
 * Argument with an expression; otherwise the result is null. A VisualBasicValue of any result type
 * is converted to placeholder text by the parser, which gives null if that text does not tokenize.
 * A literal gives its ToString text only for the integer, floating and decimal types listed. Every
 * other expression also yields null.
 */
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using Microsoft.VisualBasic.Activities;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.CalculationComposer
{
    internal static class CalculationComposerHelper
    {        
        public static string GetContentWithPlaceHolders(ModelProperty underlyingProperty, CalculationComposerExpressionParser parser)
        {
            // Using `as` means a value that is not an Argument, or a null value, ends in the null
            // return rather than an exception.
            Argument arg = underlyingProperty.ComputedValue as Argument;

            ActivityWithResult textExpressionActivity = arg?.Expression;
            
            if (textExpressionActivity == null )
            {
                return null;
            }

            if (textExpressionActivity.GetType().IsSubclassOfRawGeneric(typeof(VisualBasicValue<>)))
            {
                string text = (textExpressionActivity as ITextExpression)?.ExpressionText;
                return parser.ToStringWithPlaceholders(text);
            }
            else if (textExpressionActivity.GetType().IsSubclassOfRawGeneric(typeof(Literal<>)))
            {
                // Only these closed literal types qualify. For example, Literal<string>,
                // Literal<bool>, Literal<byte> and nullable float, double or decimal literals all
                // fall through to null.
                if (textExpressionActivity is Literal<int> ||
                    textExpressionActivity is Literal<int?> ||
                    textExpressionActivity is Literal<uint> ||
                    textExpressionActivity is Literal<uint?> ||
                    textExpressionActivity is Literal<long> ||
                    textExpressionActivity is Literal<ulong> ||
                    textExpressionActivity is Literal<long?> ||
                    textExpressionActivity is Literal<ulong?> ||
                    textExpressionActivity is Literal<short> ||
                    textExpressionActivity is Literal<ushort> ||
                    textExpressionActivity is Literal<short?> ||
                    textExpressionActivity is Literal<ushort?> ||
                    textExpressionActivity is Literal<float> ||
                    textExpressionActivity is Literal<double> ||
                    textExpressionActivity is Literal<decimal>
                    )
                {
                    return textExpressionActivity.ToString();
                }
            }
            return null;
        }
    }
}
