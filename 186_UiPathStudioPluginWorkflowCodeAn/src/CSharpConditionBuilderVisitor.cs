/*
 * Turns a parsed C# boolean expression into a flat ConditionCollection. Identifiers, member
 * accesses, assignments, literals, invocations and non-logical binary expressions each become one
 * ConditionNode through CSharpSyntaxHelpers.GetModel, and the walk does not descend below them. &&
 * and || nodes recurse into both operands, and parentheses are passed through. Any other node kind
 * throws, so the caller gets either a complete model or an exception.
 */
namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;

internal class CSharpConditionBuilderVisitor : CSharpSyntaxWalker
{
    public ConditionCollection Conditions { get; } = new ConditionCollection();

    /// <summary>
    /// Only parenthesized expressions are walked into; any kind without an override here, such as a
    /// `!` prefix, lands here and throws InvalidOperationException.
    /// </summary>
    public override void DefaultVisit(Microsoft.CodeAnalysis.SyntaxNode node)
    {
        if (node.IsKind(SyntaxKind.ParenthesizedExpression))
            base.DefaultVisit(node);
        else
            throw new InvalidOperationException();
    }

    public override void VisitMemberAccessExpression(MemberAccessExpressionSyntax node)
    {
        var condition = CSharpSyntaxHelpers.GetModel(node);
        Conditions.Add(condition);
    }

    public override void VisitIdentifierName(IdentifierNameSyntax node)
    {
        var condition = CSharpSyntaxHelpers.GetModel(node);
        Conditions.Add(condition);
    }

    public override void VisitAssignmentExpression(AssignmentExpressionSyntax node)
    {
        var condition = CSharpSyntaxHelpers.GetModel(node);
        Conditions.Add(condition);
    }

    public override void VisitLiteralExpression(LiteralExpressionSyntax node)
    {
        var condition = CSharpSyntaxHelpers.GetModel(node);
        Conditions.Add(condition);
    }

    public override void VisitInvocationExpression(InvocationExpressionSyntax node)
    {
        var condition = CSharpSyntaxHelpers.GetModel(node);
        Conditions.Add(condition);
    }

    public override void VisitBinaryExpression(BinaryExpressionSyntax node)
    {
        // If the kind is LogicalAnd/LogicalOr
        var kind = node.Kind();
        // One logical operator must join the whole expression. `a && b && c` parses as `(a && b)
        // && c`, sets And once and yields a, b, c; `a > 1 && (b || c)` sets And, then meets Or
        // inside the parentheses and throws.
        if (kind == SyntaxKind.LogicalAndExpression || kind == SyntaxKind.LogicalOrExpression)
        {
            var logicalOperator = CSharpSyntaxHelpers.GetLogicalOperator(kind);

            if (Conditions.Operator == null)
            {
                Conditions.Operator = logicalOperator;
            }
            else
            {
                if (Conditions.Operator != logicalOperator)
                    throw new InvalidOperationException();
            }

            // Left is visited before right, so the collection keeps the conditions in source
            // order.
            Visit(node.Left);
            Visit(node.Right);
        }
        else
        {
            // A comparison such as `x > 1` is stored whole as a single leaf rather than split into
            // operands.
            var condition = CSharpSyntaxHelpers.GetModel(node);
            Conditions.Add(condition);
        }
    }
}
