/*
 * Recognizes the string.Format(..., vbLf, vbCr) wrapper the designer uses to put line breaks in a
 * string. TryExtractPreviewFromExpression works on raw text, stripping the wrapper and the {1}{0}
 * markers. TryExtractStringFromFormatExpression walks flat tokens and turns each {1}{0}, which is
 * vbCr followed by vbLf, into Environment.NewLine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts;
using UiPath.Activities.Contracts.CodeAnalysis;

namespace UiPath.Excel.Activities.Design.Services.Helpers;

internal static class NewLineExpressionParser
{
    public static bool TryExtractPreviewFromExpression(string expression, out string preview)
    {
        // Example: string.Format("a{1}{0}b", vbLf, vbCr) loses its prefix, suffix and marker,
        // giving the preview ab.
        if (expression?.StartsWith("string.Format(\"") == true && expression.EndsWith("\", vbLf, vbCr)"))
        {
            // this is the new line. carriage control code added by the designer
            expression = expression.Replace("string.Format(\"", "").Replace("\", vbLf, vbCr)", "")
                .Replace("{1}{0}", "");
            preview = expression;
            return true;
        }

        // A non-matching expression, including null, comes back unchanged with false.
        preview = expression;
        return false;
    }

    public static bool TryExtractStringFromFormatExpression(FlatExpressionToken currentToken, Queue<FlatExpressionToken> expressionTokens, out string value)
    {
        string stringFormat;

        // Expected order: a "string" identifier with no arguments, then "Format" with three, a
        // string literal, vbLf and vbCr. Tokens are dequeued as each condition passes, so a
        // partial match leaves them consumed.
        if (IsIdentifierWithArgs(currentToken, 0, "string")
            && expressionTokens.Any()
            && IsIdentifierWithArgs(expressionTokens.Dequeue(), 3, "Format")
            && expressionTokens.Any()
            && TriGetLiteralValue(expressionTokens.Dequeue(), out stringFormat, typeof(string))
            && expressionTokens.Any()
            && GetIdentifierValue(expressionTokens.Dequeue()) == "vbLf"
            && expressionTokens.Any()
            && GetIdentifierValue(expressionTokens.Dequeue()) == "vbCr"
            )
        {
            // Example: the format text a{1}{0}b becomes a, then a newline, then b.
            value = stringFormat.Replace("{1}{0}", Environment.NewLine);
            return true;
        }

        value = null;

        return false;
    }

    private static bool IsIdentifierWithArgs(FlatExpressionToken token, int expectedArgsCount = 0, string expectedName = null)
    {
        if (token.Type == TokenType.Identifier && (token.ArgumentExpressions?.Length ?? 0) == expectedArgsCount)
        {
            // A null expectedName accepts any identifier with the right argument count.
            return expectedName == token.StringRepresentation || expectedName == null;
        }
        return false;
    }

    private static bool TriGetLiteralValue(FlatExpressionToken token, out string value, Type expectedType)
    {
        // The value is set even when the token does not match, and callers use it only on true.
        value = token.StringRepresentation;
        return token.Type == TokenType.Expression && token.ExpressionType == expectedType;
    }

    private static string GetIdentifierValue(FlatExpressionToken token)
    {
        return token.Type == TokenType.Identifier ? token.StringRepresentation : null;
    }
}
