/*
 * Reads a Visual Basic boolean expression into a ConditionCollection: a flat list of condition
 * models joined by a single logical operator. And/Or nodes are descended into, and every other
 * supported node becomes one model through GetModel. Parentheses are looked through, and any other
 * unhandled node kind throws.
 */
using System;

using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis
{
    internal class VisualBasicConditionBuilderVisitor : VisualBasicSyntaxWalker
    {
        public ConditionCollection Conditions { get; } = new ConditionCollection();

        /// <summary>
        /// Runs only for node kinds with no override. Parentheses are unwrapped so "(a And b)"
        /// flattens into the same list, and every other kind is rejected.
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
            var model = node.GetModel();
            Conditions.Add(model);
        }

        public override void VisitIdentifierName(IdentifierNameSyntax node)
        {
            var model = node.GetModel();
            Conditions.Add(model);
        }

        public override void VisitLiteralExpression(LiteralExpressionSyntax node)
        {
            var model = node.GetModel();
            Conditions.Add(model);
        }

        public override void VisitInvocationExpression(InvocationExpressionSyntax node)
        {
            var model = node.GetModel();
            Conditions.Add(model);
        }

        public override void VisitUnaryExpression(UnaryExpressionSyntax node)
        {
            // Only Not is accepted, and the whole Not expression becomes one condition; a negation
            // such as "-x" throws.
            if (node.Kind() == SyntaxKind.NotExpression)
            {
                var model = node.GetModel();
                Conditions.Add(model);
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        public override void VisitBinaryExpression(BinaryExpressionSyntax node)
        {
            var kind = node.Kind();

            // AndAlso and OrElse have their own kinds, so they fall through to the else branch and
            // become one model each.
            if (kind == SyntaxKind.AndExpression || kind == SyntaxKind.OrExpression)
            {
                var logicalOperator = kind.GetLogicalOperator();

                // The first And/Or seen fixes the collection's operator. Because the list is flat,
                // a later different operator throws, so "a And b Or c" is rejected.
                if (!Conditions.Operator.HasValue)
                {
                    Conditions.Operator = logicalOperator;
                }
                else if (!(Conditions.Operator == logicalOperator))
                {
                    throw new InvalidOperationException();
                }

                Visit(node.Left);
                Visit(node.Right);
            }
            else
            {
                // Comparisons such as "x > 1" become a single condition, and their operands are
                // not walked.
                var model = node.GetModel();
                Conditions.Add(model);
            }
        }
    }
}
