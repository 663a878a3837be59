/*
 * Checks a field against a comparison. It composes text such as "Total > 100" from the field id,
 * the operator sign and the right-hand expression, parses it once, and evaluates it on each call.
 */
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.BusinessRules.Data;
using UiPath.TorvaVio.BusinessRules.Expressions;

namespace UiPath.TorvaVio.BusinessRules.Rules
{
    internal class BooleanExpressionRuleExecutor : IRuleExecutor
    {
        private readonly MExpression _expression;

        public BooleanExpressionRuleExecutor(string fieldId, ComparisonOperator comparisonOperator, string rightExpression)
        {
            _expression = MExpression.Parse(fieldId + " " + comparisonOperator.AsSign() + " " + rightExpression);
        }

        public bool Execute(IFieldContext context)
        {
            // Any exception during evaluation counts as a failed rule; parse errors still surface
            // from the constructor.
            try
            {
                return new MExpressionEvaluator(context, context.ValueIndex).BoolEvaluate(_expression);
            }
            catch
            {
                return false;
            }
        }
    }
}
