/*
 * Runs each field's rule set over extracted data and yields one RuleSetResult per field, and for
 * each table column one result per row. Evaluate walks the configured fields, CreateRuleSetResult
 * reads the field's values from a data context, and CreateExecutor builds a rule executor for
 * every rule and value pair. Each value is judged by combining its rule outcomes with the first
 * rule's logical operator. A field passes only if all of its values pass.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.DocumentProcessing.Contracts.BusinessRules;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.BusinessRules.Data;
using Field = UiPath.DocumentProcessing.Contracts.Taxonomy.Field;
using FieldValue = UiPath.DocumentProcessing.Contracts.BusinessRules.FieldValue;
using FieldValueResult = UiPath.DocumentProcessing.Contracts.BusinessRules.FieldValueResult;
using Rule = UiPath.DocumentProcessing.Contracts.Taxonomy.Rule;
using RuleSet = UiPath.DocumentProcessing.Contracts.Taxonomy.RuleSet;
using RuleSetResult = UiPath.DocumentProcessing.Contracts.BusinessRules.RuleSetResult;

namespace UiPath.TorvaVio.BusinessRules.Rules
{
    public class RulesExecutor
    {
        private readonly Field[] _fields;

        public RulesExecutor(Field[] fields)
        {
            _fields = fields;
        }

        /// <summary>
        /// Results are produced lazily, so the data context is read only as the sequence is
        /// enumerated, and enumerating twice repeats all the work. A table's column results come
        /// before the result for the table field itself.
        /// </summary>
        public IEnumerable<RuleSetResult> Evaluate(IDataContext context)
        {
            foreach (var field in _fields)
            {
                if (IsTable(field))
                {
                    // The Boolean result of GetTable is not used; the check on null and zero count
                    // below handles the missing and empty cases.
                    context.GetTable(field.FieldId, out var tableContext);
                    foreach (var columnField in field.Components)
                    {
                        if (HasRules(columnField))
                        {
                            // With no rows, each column that has rules still gets one result,
                            // built without a context, so it fails and lists all its rules.
                            if (tableContext == null || tableContext.Count == 0)
                            {
                                yield return CreateRuleSetResult(columnField, null, null, field.FieldId);
                            }
                            else
                            {
                                // Each row gets its own result, tagged with the row index and the
                                // table's field id; e.g. three rows give three results per column.
                                for (int index = 0; index < tableContext.Count; index++)
                                {
                                    var rowContext = tableContext.GetRow(index);
                                    yield return CreateRuleSetResult(columnField, rowContext, index, field.FieldId);
                                }
                            }
                        }
                    }
                }

                if (HasRules(field))
                {
                    yield return CreateRuleSetResult(field, context, null, null);
                }
            }
        }

        /// <summary>
        /// Executors are not cached. Every type except Email is rebuilt for each value, so a Regex
        /// rule compiles its pattern once per value, while Email reuses one shared instance.
        /// </summary>
        private IRuleExecutor CreateExecutor(string fieldId, Rule rule)
        {
            IRuleExecutor _CreateExecutor()
            {
                switch (rule.Type)
                {
                    case RuleType.Mandatory:
                        return new MandatoryRuleExecutor();
                    case RuleType.IsEmpty:
                        return new IsEmptyRuleExecutor();
                    case RuleType.Regex:
                        return new RegexRuleExecutor(rule.Expression);
                    case RuleType.StartsWith:
                        return new StartsWithRuleExecutor(rule.Expression);
                    case RuleType.EndsWith:
                        return new EndsWithRuleExecutor(rule.Expression);
                    case RuleType.Contains:
                        return new ContainsRuleExecutor(rule.Expression);
                    case RuleType.FixedLength:
                        return new FixedLengthRuleExecutor(rule.Expression);
                    case RuleType.Email:
                        return EmailRuleExecutor.Instance;
                    case RuleType.Numeric:
                        return new IsNumericRuleExecutor(rule.Expression);
                    case RuleType.Date:
                        return new IsDateExecutor();
                    case RuleType.Set:
                        return new SetRuleExecutor(rule.SetValues);
                    case RuleType.BooleanExpression:
                        return new BooleanExpressionRuleExecutor(fieldId, rule.ComparisonOperator, rule.Expression);
                    default:
                        throw new System.NotImplementedException(rule.Type.ToString());
                }
            }
            return _CreateExecutor();
        }

        /// <summary>
        /// Requiring Components to be non-null keeps the column loop in Evaluate from iterating
        /// over null.
        /// </summary>
        internal static bool IsTable(Field field)
        {
            return field.Type == FieldType.Table && field.Components != null;
        }

        /// <summary>
        /// A rule set with an empty Rules array counts as having no rules. CreateRuleSetResult
        /// depends on this check because it calls First() on the rules.
        /// </summary>
        internal static bool HasRules(Field field)
        {
            var ruleSet = field.RuleSet;
            if (ruleSet == null)
            {
                return false;
            }

            return ruleSet.Rules.Length != 0;
        }

        private RuleSetResult CreateRuleSetResult(Field field, IDataContext _context, int? rowIndex,
            string tableFieldId)
        {
            RuleSet ruleSet = field.RuleSet;
            var fieldName = field.FieldId;
            var fieldType = field.Type;
            var criticality = ruleSet.Criticality;
            // Only the first rule's LogicalOperator is read, so it governs how all rules in the
            // set combine.
            var logicalOperator = ruleSet.Rules.First().LogicalOperator;
            var values = new List<FieldValueResult>();
            var failedRules = new Dictionary<string, Rule>();

            // A null context, which is what a missing or empty table produces, gives an invalid
            // result that lists every rule.
            if (_context == null)
            {
                return new RuleSetResult(fieldName, fieldType, criticality, false, values, ruleSet.Rules.ToList(), rowIndex, tableFieldId);
            }

            var fieldValues = _context.GetValues(fieldName);
            // When there are no values, an IsEmpty rule decides the outcome. Example: IsEmpty plus
            // Mandatory with AND fails and reports Mandatory; the same pair with OR passes;
            // IsEmpty alone passes.
            if (!fieldValues.Any())
            {
                var emptyRule = ruleSet.Rules.Any(rule => rule.Type == RuleType.IsEmpty);
                if (emptyRule)
                {
                    var otherRules = ruleSet.Rules.Where(rule => rule.Type != RuleType.IsEmpty).ToList();
                    if (logicalOperator == LogicalOperator.OR)
                    {
                        return new RuleSetResult(fieldName, fieldType, criticality, true, values, otherRules, rowIndex, tableFieldId);
                    }
                    else if (!otherRules.Any())
                    {
                        return new RuleSetResult(fieldName, fieldType, criticality, true, values, otherRules, rowIndex, tableFieldId);
                    }
                    else
                    {
                        return new RuleSetResult(fieldName, fieldType, criticality, false, values, otherRules, rowIndex, tableFieldId);
                    }
                }
                else
                {
                    // Without an IsEmpty rule, a field with no values fails and reports every
                    // rule.
                    return new RuleSetResult(fieldName, fieldType, criticality, false, values, ruleSet.Rules.ToList(), rowIndex, tableFieldId);
                }
            }

            var fieldValueIndex = 0;
            foreach (var value in fieldValues)
            {
                var results = new List<RuleResult>();
                // Each rule runs against a FieldContext that carries the value and its position
                // among the field's values.
                foreach (var rule in ruleSet.Rules)
                {
                    var executor = CreateExecutor(fieldName, rule);
                    var isValid = executor.Execute(new FieldContext(_context, fieldName, value, fieldValueIndex));
                    results.Add(new RuleResult(rule, isValid));
                    if (!isValid)
                    {
                        // Failures are keyed by rule Name, so two rules that share a name are
                        // reported once. A rule is recorded as failed even when OR makes the value
                        // valid.
                        if (!failedRules.ContainsKey(rule.Name))
                        {
                            failedRules.Add(rule.Name, rule);
                        }
                    }
                }

                // Example with AND: values "a" and "b" checked against Mandatory and StartsWith
                // "a" make "a" valid and "b" invalid, so the field fails with StartsWith listed.
                var fieldValueIsValid = logicalOperator == LogicalOperator.AND
                    ? results.All(x => x.IsValid)
                    : results.Any(x => x.IsValid);
                values.Add(new FieldValueResult(value, fieldValueIsValid, results));

                fieldValueIndex++;
            }

            var isValidResult = values.All(x => x.IsValid);
            return new RuleSetResult(fieldName, fieldType, criticality, isValidResult, values, failedRules.Values.ToList(), rowIndex, tableFieldId);
        }
    }
}
