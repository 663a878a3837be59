/*
 * Reduces a table to one number. It evaluates Expression against each row's own context and
 * combines the results according to Aggregate; only Addition is handled. The properties must be
 * set before GetValue is called.
 */
using System;
using System.Collections.Generic;
using UiPath.TorvaVio.BusinessRules.Data;
using UiPath.TorvaVio.BusinessRules.Expressions;

namespace UiPath.TorvaVio.BusinessRules.Rules
{
    public class TableAggregateAccessor
    {
        public string TableField { get; set; }
        public Aggregate Aggregate { get; set; }
        public MExpression Expression { get; set; }

        public TableAggregateAccessor()
        {
        }

        public TableAggregateAccessor(string tableField, Aggregate aggregate, MExpression expression)
        {
            TableField = tableField;
            Aggregate = aggregate;
            Expression = expression;
        }

        public decimal GetValue(IDataContext context)
        {
            // A missing table is reported as an expression error.
            if (!context.GetTable(TableField, out var tableContext))
            {
                throw new MEvaluatorException($"Table not found: {TableField}");
            }

            var values = new List<object>();
            // Every row is evaluated before the aggregate is checked, so an unsupported Aggregate
            // still evaluates all rows first. An empty table sums to 0.
            for (int i = 0; i < tableContext.Count; i++)
            {
                var evaluator = new MExpressionEvaluator(tableContext.GetRow(i));
                values.Add(evaluator.Evaluate(Expression));
            }

            var total = (decimal)0;
            if (Aggregate == Aggregate.Addition)
            {
                foreach (var value in values)
                {
                    // Unboxing needs each result to be a boxed decimal; any other boxed type
                    // throws InvalidCastException. Example: row results 2.5 and 4 sum to 6.5.
                    total += (decimal)value;
                }
            }
            else
            {
                throw new NotImplementedException($"{Aggregate}");
            }

            return total;
        }
    }
}
