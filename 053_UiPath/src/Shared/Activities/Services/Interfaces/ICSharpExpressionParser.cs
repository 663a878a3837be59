/*
 * Tries to read a string literal from a text expression, in the Try pattern.
 */
using System.Activities.Expressions;

namespace UiPath.Shared.Activities.Services.Interfaces
{
    internal interface ICSharpExpressionParser
    {
        bool TryGetStringLiteral(ITextExpression value, out string text);
    }
}
