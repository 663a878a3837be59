/*
 * Walks a C# syntax node and appends tokens in source order. Parentheses, prefix unary operators
 * and binary operators are expanded recursively. Member accesses, identifiers and invocations are
 * each kept whole as one placeholder, and literals become literal tokens. Tokens are never
 * cleared, so calling Visit again appends to the earlier results.
 */
using System;
using System.Collections.Generic;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

using UiPath.Studio.Plugin.Workflow.CodeAnalysis.Contracts;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.CSharp;

public sealed class CSharpArithmeticVisitor : CSharpSyntaxWalker, ISyntaxVisitor
{
    private readonly SyntaxNode _node;

    public List<ArithmeticToken> Tokens { get; } = new();

    public CSharpArithmeticVisitor(SyntaxNode node)
    {
        _node = node ?? throw new ArgumentNullException(nameof(node));
    }

    public void Visit()
    {
        Visit(_node);
    }

    public override void VisitParenthesizedExpression(ParenthesizedExpressionSyntax node)
    {
        // The open parenthesis carries a trailing space and the close parenthesis a leading one,
        // so "(a+b)" yields "( ", "a", " + ", "b", " )".
        Tokens.Add(new ArithmeticToken(node.OpenParenToken.ValueText + @" ", ArithmeticTokenType.Parenthesis));

        Visit(node.Expression);

        Tokens.Add(new ArithmeticToken(@" " + node.CloseParenToken.ValueText, ArithmeticTokenType.Parenthesis));
    }

    public override void VisitMemberAccessExpression(MemberAccessExpressionSyntax node)
    {
        // The whole text, such as "x.Length", becomes one placeholder. Because the children are
        // not visited, "x" and "Length" are not added separately.
        Tokens.Add(new ArithmeticToken(node.ToString(), ArithmeticTokenType.Placeholder));
    }

    public override void VisitIdentifierName(IdentifierNameSyntax node)
    {
        Tokens.Add(new ArithmeticToken(node.ToString(), ArithmeticTokenType.Placeholder));
    }

    public override void VisitLiteralExpression(LiteralExpressionSyntax node)
    {
        Tokens.Add(new ArithmeticToken(node.ToString(), ArithmeticTokenType.Literal));
    }

    public override void VisitInvocationExpression(InvocationExpressionSyntax node)
    {
        // Arguments are not tokenized, so "Max(a + b, c)" is one placeholder and the "+" inside it
        // is not an operator token.
        Tokens.Add(new ArithmeticToken(node.ToString(), ArithmeticTokenType.Placeholder));
    }

    public override void VisitPrefixUnaryExpression(PrefixUnaryExpressionSyntax node)
    {
        // The operator text has no padding, so "-x" yields "-" and then "x".
        Tokens.Add(new ArithmeticToken(node.OperatorToken.ToString(), ArithmeticTokenType.Operator));

        Visit(node.Operand);
    }

    public override void VisitBinaryExpression(BinaryExpressionSyntax node)
    {
        var kind = node.Kind();

        var text = string.Empty;
        // The kind is checked before either side is visited, so an unsupported operator throws
        // before any token of this node is added.
        switch (kind)
        {
            case SyntaxKind.AddExpression:
                text = " + ";
                break;
            case SyntaxKind.SubtractExpression:
                text = " - ";
                break;
            case SyntaxKind.MultiplyExpression:
                text = " * ";
                break;
            case SyntaxKind.DivideExpression:
                text = " / ";
                break;
            case SyntaxKind.ModuloExpression:
                text = " % ";
                break;
            default:
                throw new InvalidOperationException();
        }

        // Left, operator, right gives infix order. For example, "a * b + c" parses as
        // Add(Multiply(a, b), c) and yields a, " * ", b, " + ", c.
        Visit(node.Left);

        Tokens.Add(new ArithmeticToken(text, ArithmeticTokenType.Operator));

        Visit(node.Right);
    }
}
