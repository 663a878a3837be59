/*
 * Computes the numeric value of an MExpression tree and compares two such values. A leaf is first
 * resolved as a field name in the data context at the evaluator's value index, then as an
 * invariant-culture decimal literal. Inner nodes apply + - * / to their recursively evaluated
 * children, and agg_add hands off to a table aggregate. BoolEvaluate accepts only a comparison at
 * the root, evaluates both sides through Evaluate, and wraps failures in MEvaluatorException with
 * the printed expression.
 */
using System;
using System.Globalization;
using System.Linq;
using UiPath.TorvaVio.BusinessRules.Data;
using UiPath.TorvaVio.BusinessRules.Rules;
using UiPath.TorvaVio.BusinessRules.Trees;

namespace UiPath.TorvaVio.BusinessRules.Expressions
{
    public class MExpressionEvaluator
    {
        private static readonly string[] ComparisonOperators = new[] { "=", "!=", ">", "<", "<=", ">=" };

        private readonly IDataContext _dataContext;
        private readonly int _valueIndex;

        public MExpressionEvaluator(IDataContext dataContext)
        {
            _dataContext = dataContext;
            _valueIndex = 0;
        }

        /// <summary>
        /// The value index selects which of a multi-value field's values the leaves read; the
        /// one-argument constructor uses 0.
        /// </summary>
        public MExpressionEvaluator(IDataContext dataContext, int valueIndex)
        {
            _dataContext = dataContext;
            _valueIndex = valueIndex;
        }

        public bool BoolEvaluate(MExpression expression)
        {            
            // Only a comparison may sit at the root. Anything else raises a plain Exception before
            // either side is evaluated.
            if (!ComparisonOperators.Contains(expression.Value.Value))
            {
                throw new Exception("operator " + expression.Value.Value + " is not a boolean operator");
            }

            // Wraps a failure with the side that failed and the in-order print of the whole
            // expression.
            decimal EvaluatePart(Func<decimal> evaluate, string part)
            {
                try
                {
                    return evaluate();
                }
                catch (Exception e)
                {
                    throw new MEvaluatorException("Error evaluating " + part + " of expression " + PrintTree.InOrder<MExpression, MToken>(expression) + ": " + e.Message);
                }
            }

            var left = EvaluatePart(() => Evaluate(expression.Left), "left");
            var right = EvaluatePart(() => Evaluate(expression.Right), "right");

            var res = false; 

            // Both sides are truncated, not rounded, to five decimals before comparing: 1.234569
            // times 100000 is 123456.9, which truncates to 123456 and gives 1.23456, so it equals
            // 1.234561.
            left = Decimal.Truncate(left * 100000) / 100000;
            right = Decimal.Truncate(right * 100000) / 100000;
            switch (expression.Value.Value)
            {
                case "=": res = left.CompareTo(right) == 0; break;
                case "!=": res = left.CompareTo(right) != 0; break;
                case ">": res = left.CompareTo(right) > 0; break;
                case "<": res = left.CompareTo(right) < 0; break;
                case ">=": res = left.CompareTo(right) >= 0; break;
                case "<=": res = left.CompareTo(right) <= 0; break;
            }
          
            return res;
        }

        public decimal Evaluate(MExpression expression)
        {            
            if (!expression.Value.IsOperator)
            {
                string derivedValue = "";
                decimal tmp;

                // A field name wins over a literal. If the token resolves to a value with a
                // derived value, that value is parsed with the current culture, and a non-numeric
                // one throws. Otherwise the token itself must parse as a literal.
                if(_dataContext.GetValue(expression.Value.Value, _valueIndex)?.HasDerivedValue(ref derivedValue) ?? false)
                {                    
                    if (decimal.TryParse(derivedValue, out tmp))
                    {
                        return tmp;
                    }
                    else
                    {
                        throw new MEvaluatorException("Value for " + expression.Value.Value + " is not number: " + derivedValue);
                    }
                }
                else if (decimal.TryParse(expression.Value.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    return tmp;
                }
                else
                {
                    throw new MEvaluatorException($"Value is not number: {expression.Value.Value}");
                }
            }

            if (expression.Value.Value == "agg_add")
            {
                // agg_add uses its left child's token as the table field id and passes the right
                // subtree, unevaluated, to the aggregate accessor.
                return new TableAggregateAccessor(expression.Left.Value.Value, Aggregate.Addition, expression.Right).GetValue(_dataContext);
            }

            // Children are evaluated before the operator is checked, so errors inside them surface
            // first.
            decimal left = Evaluate(expression.Left);
            decimal right = Evaluate(expression.Right);

            if (expression.Value.Value == "=")
            {
                throw new Exception("Expression design error: cannot have equality in an expression that should return number");
            }

            // Arithmetic errors such as division by zero or decimal overflow are rethrown as
            // MEvaluatorException with the printed expression.
            try
            {
                if (expression.Value.Value == "+")
                {
                    return left + right;
                }
                if (expression.Value.Value == "-")
                {
                    return left - right;
                }
                if (expression.Value.Value == "*")
                {
                    return left * right;
                }
                if (expression.Value.Value == "/")
                {
                    return left / right;
                }
            }
            catch (Exception e)
            {
                throw new MEvaluatorException("Error evaluating " + PrintTree.InOrder<MExpression, MToken>(expression) + ": " + e.Message);
            }

            // Reached for comparison operators other than = and for parentheses, which have no
            // arithmetic meaning here.
            throw new MEvaluatorException("Cannot evaluate " + expression.Value.Value);
        }
    }

    public class MEvaluatorException : Exception
    {
        public MEvaluatorException(string message) : base(message)
        {
        }
    }
}
