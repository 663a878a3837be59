/*
 * Converts between Visual Basic condition text and structured conditions. Parse hands the value of
 * the first equality found in the expression to the condition builder. The GetExpression overloads
 * produce Visual Basic text for one comparison or for the word joining several.
 */
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis
{
    public sealed class VisualBasicConditionTokenizer : IConditionTokenizer
    {
        public ConditionCollection Parse(string expression)
        {
            EqualsValueSyntax syntax = VisualBasicExpressionTokenizer.GetFirstEquality(expression);
            var visitor = new VisualBasicConditionBuilderVisitor();
            // Only the right-hand value of that equality is walked, and whatever the walker throws
            // reaches the caller.
            visitor.Visit(syntax.Value);
            return visitor.Conditions;
        }

        public string GetExpression(string left, string right, Operator conditionOperator)
        {
            // Null marks an incomplete condition: left is missing, or a right operand that the
            // operator needs is missing.
            if (string.IsNullOrEmpty(left))
                return null;
            if (TokenizedExpressionHelper.RightOperandIsRequired(conditionOperator) && string.IsNullOrEmpty(right))
                return null;
            switch (conditionOperator)
            {
                case Operator.GreaterThan:
                    return left + " > " + right;
                case Operator.GreaterThanOrEqual:
                    return left + " >= " + right;
                case Operator.LessThan:
                    return left + " < " + right;
                case Operator.LessThanOrEqual:
                    return left + " <= " + right;
                case Operator.Equals:
                    return left + " = " + right;
                case Operator.NotEquals:
                    return left + " <> " + right;
                case Operator.IsTrue:
                    // The comparison keeps a literal false on the left: left "false" gives "false
                    // = false", and left "x" gives "x = true".
                    return !(left == bool.FalseString.ToLower()) ? left + " = " + bool.TrueString.ToLower() : left + " = " + bool.FalseString.ToLower();
                case Operator.IsFalse:
                    return left + " = " + bool.FalseString.ToLower();
                case Operator.IsEmpty:
                    // The emptiness checks ignore right and produce a comparison against a
                    // boolean, for example "string.IsNullOrEmpty(name) = true".
                    return "string.IsNullOrEmpty(" + left + ") = true";
                case Operator.IsNotEmpty:
                    return "string.IsNullOrEmpty(" + left + ") = false";
                case Operator.Contains:
                    // Right is inserted as written, so a string argument must already carry its
                    // quotes: x with "a" in quotes gives x.Contains("a").
                    return left + ".Contains(" + right + ")";
                case Operator.StartsWith:
                    return left + ".StartsWith(" + right + ")";
                case Operator.EndsWith:
                    return left + ".EndsWith(" + right + ")";
                case Operator.IsNumeric:
                    return left + ".IsNumeric() = true";
                case Operator.IsNotNumeric:
                    return left + ".IsNumeric() = false";
                default:
                    throw new System.ArgumentException("Invalid value for conditionOperator");
            }
        }

        /// <summary>
        /// Maps And to "AND" and Or to "OR". A null value or any other enum value throws
        /// ArgumentException.
        /// </summary>
        public string GetExpression(LogicalOperator? logicalOperator)
        {
            if (logicalOperator.HasValue)
            {
                switch (logicalOperator.Value)
                {
                    case LogicalOperator.And:
                        return "AND";
                    case LogicalOperator.Or:
                        return "OR";
                }
            }
            throw new System.ArgumentException("Invalid value for logicalOperator");
        }
    }
}
