/*
 * Turns a C# expression into a flat list of arithmetic tokens. It reads the value of the
 * equals-value clause returned by CSharpExpressionTokenizer.GetFirstEquality and rejects the input
 * if its syntax tree has any error diagnostics. Otherwise it walks that value with
 * CSharpArithmeticVisitor. Parse and ParseForPreview share ParseInternal, and the preview path
 * also requires at least one operator token.
 */
using System;
using System.Linq;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Diagnostics;

using UiPath.Studio.Plugin.Workflow.CodeAnalysis.Contracts;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.CSharp;

/// <summary>
/// Arithmetic tokenizer implementation for C# expressions.
/// </summary>
public sealed class CSharpArithmeticTokenizer : IArithmeticTokenizer
{
    public ArithmeticConditionTokenizerResult Parse(string expression)
    {
        return this.ParseInternal(expression, false);
    }

    public ArithmeticConditionTokenizerResult ParseForPreview(string expression)
    {
        return this.ParseInternal(expression, true);
    }

    private ArithmeticConditionTokenizerResult ParseInternal(string expression, bool isPreview)
    {
        if (string.IsNullOrEmpty(expression))
        {
            // Null or empty input counts as valid but has null tokens and no messages, so callers
            // must handle null Tokens.
            return new ArithmeticConditionTokenizerResult(null, true, null);
        }

        var equalsValueClauseSyntax = CSharpExpressionTokenizer.GetFirstEquality(expression);

        // Only error-severity diagnostics block tokenizing; warnings pass, and each error's
        // message is returned.
        var diagnostics = equalsValueClauseSyntax
            .SyntaxTree
            .GetRoot()
            .GetDiagnostics()
            .Where(t => t.Severity == DiagnosticSeverity.Error)
            .ToList();

        if (diagnostics.Any())
        {
            return new ArithmeticConditionTokenizerResult(null, false, diagnostics.Select(t => t.GetMessage()));
        }

        var visitor = new CSharpArithmeticVisitor(equalsValueClauseSyntax.Value);

        // The visitor throws InvalidOperationException for binary operators other than + - * / %,
        // such as "a > b". That case becomes a single invalid-expression message, and any partial
        // tokens are dropped.
        try
        {
            visitor.Visit();
        }
        catch (InvalidOperationException)
        {
            return new ArithmeticConditionTokenizerResult(null, false, [ExceptionMessages.ExpressionTokenizer_InvalidExpression]);
        }

        if (isPreview)
        {
            // A lone operand such as "x" or "5" parses but is rejected in preview. Prefix unary
            // operators count as operator tokens, so "-x" is accepted.
            if (!visitor.Tokens.Any(t => t.Type == ArithmeticTokenType.Operator))
            {
                return new ArithmeticConditionTokenizerResult(null, false, [ExceptionMessages.ExpressionTokenizer_InvalidExpression]);
            }

            return new ArithmeticConditionTokenizerResult(visitor.Tokens, true, null);
        }

        return new ArithmeticConditionTokenizerResult(visitor.Tokens, true, null);
    }
}
