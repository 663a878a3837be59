/*
 * Converts between C# condition text and the condition model. Parse visits the expression returned
 * by CSharpExpressionTokenizer.GetFirstEquality with CSharpConditionBuilderVisitor, and exceptions
 * from unsupported shapes propagate to the caller. The GetExpression overloads go the other way:
 * one renders a single left/operator/right condition as C# text, the other gives the token that
 * joins conditions.
 */
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis;

public sealed class CSharpConditionTokenizer : IConditionTokenizer
{
    public ConditionCollection Parse(string expression)
    {
        var condition = CSharpExpressionTokenizer.GetFirstEquality(expression);
        var visitor = new CSharpConditionBuilderVisitor();
        // Visiting condition.Value fills visitor.Conditions, which is returned as is, without a
        // copy.
        visitor.Visit(condition.Value);

        return visitor.Conditions;
    }

    public string GetExpression(string left, string right, Operator conditionOperator)
    {
        // Returns null instead of a partial expression when an operand is missing; right is only
        // checked for operators that need it.
        if (string.IsNullOrEmpty(left))
            return null;

        if (TokenizedExpressionHelper.RightOperandIsRequired(conditionOperator) && string.IsNullOrEmpty(right))
            return null;

        switch (conditionOperator)
        {
            case Operator.GreaterThan:               
                return $"{left} > {right}";

            case Operator.GreaterThanOrEqual:
                return $"{left} >= {right}";

            case Operator.LessThan:
                return $"{left} < {right}";

            case Operator.LessThanOrEqual:
                return $"{left} <= {right}";

            case Operator.Equals:
                return $"{left} == {right}";

            case Operator.NotEquals:
                return $"{left} != {right}";

            case Operator.IsTrue:
                // With left "x" this gives "x == true"; with the literal left "false" it gives
                // "false == false".
                if (left == bool.FalseString.ToLower())
                {
                    return $"{left} == {bool.FalseString.ToLower()}";
                }
                else
                {
                    return $"{left} == {bool.TrueString.ToLower()}";
                }

            case Operator.IsFalse:
                return $"{left} == {bool.FalseString.ToLower()}";

            case Operator.IsEmpty:
                // With left "name" this gives "string.IsNullOrEmpty(name) == true"; right is
                // ignored for unary operators.
                return $"string.IsNullOrEmpty({left}) == true";

            case Operator.IsNotEmpty:
                return $"string.IsNullOrEmpty({left}) == false";

            case Operator.Contains:
                // Right is inserted verbatim, so a string argument must already carry its quotes.
                return $"{left}.Contains({right})";

            case Operator.StartsWith:
                return $"{left}.StartsWith({right})";

            case Operator.EndsWith:
                return $"{left}.EndsWith({right})";

            case Operator.IsNumeric:
                return $"{left}.IsNumeric() == true";

            case Operator.IsNotNumeric:
                return $"{left}.IsNumeric() == false";

            default:
                throw new ArgumentException($"Invalid value for {nameof(conditionOperator)}");
        }
    }

    public string GetExpression(LogicalOperator? logicalOperator)
    {
        // A null value and any enum value other than And or Or both reach the throw below.
        if (logicalOperator.HasValue)
        {
            switch (logicalOperator)
            {
                case LogicalOperator.And:
                    return "&&";

                case LogicalOperator.Or:
                    return "||";
            }
        }
        
        throw new ArgumentException($"Invalid value for {nameof(logicalOperator)}");
    }
}
