/*
 * Tries to read a string property of a WordApplicationScope as a plain value at design time. A
 * literal is resolved directly. Otherwise an expander callback is asked to evaluate the expression
 * text in the project's language.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using Microsoft.CSharp.Activities;
using Microsoft.VisualBasic.Activities;
using UiPath.Shared.Activities.Services;

namespace UiPath.Word.Activities.Design.Business
{
    internal static class WordCardHelpers
    {
        internal static bool TryGetPropertyValueFromCard(
            WordApplicationScope card,
            Func<WordApplicationScope, Activity<string>> propertyExpressionFunc,
            Func<string, string> expanderFunc,
            out string value)
        {
            value = null;

            var expression = propertyExpressionFunc.Invoke(card);

            if (expression is null)
            {
                // A missing expression counts as success, and value stays null.
                return true;
            }

            if (expression is Literal<string> literal)
            {
                value = literal.Value;
                return true;
            }

            // The expression is cast to the VB or C# value type that matches the project language.
            // A mismatch, or any other expression type, gives null text and ends in false.
            var expressionText =
                ArgumentFactoryHelper.ProjectLanguage == Language.VisualBasic
                    ? (expression as VisualBasicValue<string>)?.ExpressionText
                    : (expression as CSharpValue<string>)?.ExpressionText;

            if (!string.IsNullOrEmpty(expressionText) && expanderFunc is not null)
            {
                var expandedValue = expanderFunc(expressionText);

                // An expander that returns its input unchanged is treated as unable to resolve.
                // For example, "myVar" coming back as "myVar" yields false.
                if (expandedValue != expressionText)
                {
                    value = expandedValue;
                    return true;
                }
            }

            return false;
        }
    }
}
