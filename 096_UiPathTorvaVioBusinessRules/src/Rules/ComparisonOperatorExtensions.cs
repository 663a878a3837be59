/*
 * Maps each comparison operator to the sign text that BooleanExpressionRuleExecutor splices into
 * an expression string for MExpression.Parse to tokenize.
 */
using System;
using UiPath.DocumentProcessing.Contracts.Taxonomy;

namespace UiPath.TorvaVio.BusinessRules.Rules
{
    internal static class ComparisonOperatorExtensions
    {
        public static string AsSign(this ComparisonOperator @operator)
        {
            switch (@operator)
            {
                case ComparisonOperator.Equal:
                    return "=";
                case ComparisonOperator.NotEqual:
                    return "!=";
                case ComparisonOperator.GreaterThan:
                    return ">";
                case ComparisonOperator.LessThan:
                    return "<";
                case ComparisonOperator.GreaterThanOrEqual:
                    return ">=";
                case ComparisonOperator.LessThanOrEqual:
                    return "<=";
                // Any other enum value fails with NotImplementedException carrying the operator's
                // name, which stops that rule's executor from being built.
                default:
                    throw new NotImplementedException(@operator.ToString());
            }
        }
    }
}
