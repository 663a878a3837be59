/*
 * Tries to read a C# text expression as a plain string literal and returns it through the out
 * parameter.
 */
using System.Activities.Expressions;

namespace UiPath.Shared.Activities.Services.Interfaces;

internal interface ICSharpExpressionParser
{
    bool TryGetStringLiteral(ITextExpression value, out string text);
}
