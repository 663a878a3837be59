/*
 * Validates a Visual Basic arithmetic condition and breaks it into tokens. Both public methods
 * call ParseInternal, which parses the first equality, fails on any error diagnostic, and then
 * walks the equality's value with VisualBasicArithmeticVisitor. Preview mode additionally rejects
 * results that contain no operator token.
 */
using System;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.Contracts;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.VisualBasic
{
    public sealed class VisualBasicArithmeticTokenizer : IArithmeticTokenizer
    {
        public ArithmeticConditionTokenizerResult Parse(string expression)
        {
            return ParseInternal(expression, false);
        }

        public ArithmeticConditionTokenizerResult ParseForPreview(string expression)
        {
            return ParseInternal(expression, true);
        }

        /// <summary>
        /// Null or empty input counts as success with no tokens, not as an error.
        /// </summary>
        private static ArithmeticConditionTokenizerResult ParseInternal(string expression, bool isPreview)
        {
            if (string.IsNullOrEmpty(expression))
            {
                return new ArithmeticConditionTokenizerResult(null, true, null);
            }

            var equalsValueSyntax = VisualBasicExpressionTokenizer.GetFirstEquality(expression);
            // Only errors count, and they are collected from the whole parsed tree, so warnings
            // never block tokenizing.
            var messages = equalsValueSyntax.SyntaxTree.GetRoot().GetDiagnostics().Where(t => t.Severity == DiagnosticSeverity.Error).ToList();

            if (messages.Any())
            {
                return new ArithmeticConditionTokenizerResult(null, false, messages.Select(t => t.GetMessage()));
            }

            var visitor = new VisualBasicArithmeticVisitor(equalsValueSyntax.Value);

            // An InvalidOperationException from the visitor is turned into a single generic
            // message instead of being propagated.
            try
            {
                visitor.Visit();
            }
            catch (InvalidOperationException)
            {
                return new ArithmeticConditionTokenizerResult(null, false, new[] { ExceptionMessages.ExpressionTokenizer_InvalidExpression });
            }

            // In preview mode, a token list with no Operator token is reported as invalid; outside
            // preview mode the same tokens are accepted.
            if (isPreview)
            {
                return visitor.Tokens.Any(t => t.Type == ArithmeticTokenType.Operator)
                    ? new ArithmeticConditionTokenizerResult(visitor.Tokens, true)
                    : new ArithmeticConditionTokenizerResult(null, false, new[] { ExceptionMessages.ExpressionTokenizer_InvalidExpression });
            }

            return new ArithmeticConditionTokenizerResult(visitor.Tokens, true);
        }
    }
}
