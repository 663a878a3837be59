/*
 * Immutable rule copied from the contract Rule, holding a rule type, logical and comparison
 * operators, an expression and set values. The constructor performs no checks, so name or
 * expression may be null. Rules reach fields only through a RuleSet.
 */
using System;
using System.Collections.Immutable;
using UiPath.DocumentProcessing.Contracts.Taxonomy;

namespace UiPath.TorvaVio.Data.Taxonomy
{
    internal class Rule
    {
        public readonly string Name;

        public readonly RuleType Type;

        public readonly LogicalOperator LogicalOperator;

        public readonly ComparisonOperator ComparisonOperator;

        public readonly string Expression;

        public readonly ImmutableArray<string> SetValues;

        public Rule(
            string name,
            RuleType type,
            LogicalOperator logicalOperator,
            ComparisonOperator comparisonOperator,
            string expression,
            ImmutableArray<string> setValues)
        {
            Name = name;
            Type = type;
            LogicalOperator = logicalOperator;
            ComparisonOperator = comparisonOperator;
            Expression = expression;
            SetValues = setValues;
        }
    }
}
