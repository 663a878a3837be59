/*
 * Flattens a Visual Basic arithmetic expression tree into an ordered list of display tokens:
 * operators, literals, parentheses, and placeholders for identifiers, member accesses and
 * invocations. Tokens are appended in source reading order, because each binary node emits its
 * left side, then its operator, then its right side. An unsupported operator or a collection
 * initializer throws InvalidOperationException partway through the walk, and any tokens already
 * added stay in Tokens. Each call to Visit() appends to the same list.
 */
using System;
using System.Collections.Generic;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

using UiPath.Studio.Plugin.Workflow.CodeAnalysis.Contracts;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis
{
    public sealed class VisualBasicArithmeticVisitor : VisualBasicSyntaxWalker, ISyntaxVisitor
    {
        private readonly SyntaxNode _node;

        /// <summary>
        /// Filled by Visit() in source order; for "(a + 1) * b" it holds "( ", "a", " + ", "1", "
        /// )", " * ", "b".
        /// </summary>
        public List<ArithmeticToken> Tokens { get; } = new List<ArithmeticToken>();

        /// <summary>
        /// The root is stored so that the parameterless Visit() can walk it later.
        /// </summary>
        public VisualBasicArithmeticVisitor(SyntaxNode node) => _node = node ?? throw new ArgumentNullException(nameof(node));

        public void Visit() => Visit(_node);

        public override void VisitParenthesizedExpression(ParenthesizedExpressionSyntax node)
        {
            // The bracket text is padded on its inner side, so the flattened list reads "( a + 1
            // )" when joined.
            Tokens.Add(new ArithmeticToken(node.OpenParenToken.ValueText + " ", ArithmeticTokenType.Parenthesis));
            Visit(node.Expression);
            Tokens.Add(new ArithmeticToken(" " + node.CloseParenToken.ValueText, ArithmeticTokenType.Parenthesis));
        }

        /// <summary>
        /// The whole member access is one placeholder and its parts are not walked, so "x.Count"
        /// stays a single token.
        /// </summary>
        public override void VisitMemberAccessExpression(MemberAccessExpressionSyntax node)
            => Tokens.Add(new ArithmeticToken(node.ToString(), ArithmeticTokenType.Placeholder));

        public override void VisitCollectionInitializer(CollectionInitializerSyntax node) => throw new InvalidOperationException();

        public override void VisitIdentifierName(IdentifierNameSyntax node)
            => Tokens.Add(new ArithmeticToken(node.ToString(), ArithmeticTokenType.Placeholder));

        public override void VisitLiteralExpression(LiteralExpressionSyntax node)
            => Tokens.Add(new ArithmeticToken(node.ToString(), ArithmeticTokenType.Literal));

        /// <summary>
        /// A call is kept whole, arguments included, so operators inside its arguments are never
        /// tokenized or checked.
        /// </summary>
        public override void VisitInvocationExpression(InvocationExpressionSyntax node)
            => Tokens.Add(new ArithmeticToken(node.ToString(), ArithmeticTokenType.Placeholder));

        public override void VisitUnaryExpression(UnaryExpressionSyntax node)
        {
            // The operator token is added without padding before its operand, so "-x" gives "-"
            // then "x".
            Tokens.Add(new ArithmeticToken(node.OperatorToken.ToString(), ArithmeticTokenType.Operator));
            Visit(node.Operand);
        }

        public override void VisitBinaryExpression(BinaryExpressionSyntax node)
        {
            var kind = node.Kind();
            string result;

            // Only the seven arithmetic kinds below are accepted. The operator is chosen before
            // either side is visited, so an unsupported operator throws before any of its operands
            // are added.
            switch (kind)
            {
                case SyntaxKind.AddExpression:
                    result = " + ";
                    break;
                case SyntaxKind.SubtractExpression:
                    result = " - ";
                    break;
                case SyntaxKind.MultiplyExpression:
                    result = " * ";
                    break;
                case SyntaxKind.DivideExpression:
                    result = " / ";
                    break;
                case SyntaxKind.IntegerDivideExpression:
                    result = " \\ ";
                    break;
                case SyntaxKind.ModuloExpression:
                    // Integer division and modulo use their Visual Basic spellings ("\" and
                    // "MOD"), not the C# ones.
                    result = " MOD ";
                    break;
                case SyntaxKind.ExponentiateExpression:
                    result = " ^ ";
                    break;
                default:
                    throw new InvalidOperationException();
            }

            Visit(node.Left);
            Tokens.Add(new ArithmeticToken(result, ArithmeticTokenType.Operator));
            Visit(node.Right);
        }
    }
}
