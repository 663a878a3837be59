/*
 * Converts between enum expression text and values. Parsing text gives a nullable int, and
 * expression text can be built from a literal.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Shared.Activities.Design.Services.Interfaces
{
    public interface IEnumService
    {
        int? ParseExpression(Type enumType, string expressionText);

        string GetExpressionTextFromLiteral(Type enumType, object literal);
    }
}
