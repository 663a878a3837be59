using System.Collections.Generic;
using UiPath.DocumentProcessing.Contracts.Taxonomy;

namespace UiPath.DocumentProcessing.Contracts.BusinessRules
{
    /// <summary>
    /// A field's value as the business rules see it: its text and its derived value (a number's parsed value).
    /// </summary>
    public class FieldValue
    {
        public FieldValue(string value, string derivedValue)
        {
            Value = value;
            DerivedValue = derivedValue;
        }

        public string Value { get; }
        public string DerivedValue { get; }

        /// <summary>
        /// False for a null or empty text.
        /// </summary>
        public bool HasValue(out string value)
        {
            value = Value;
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// False when there is no derived value; the given text is then left as it was.
        /// </summary>
        public bool HasDerivedValue(ref string derivedValue)
        {
            if (string.IsNullOrEmpty(DerivedValue))
            {
                return false;
            }

            derivedValue = DerivedValue;
            return true;
        }
    }

    /// <summary>
    /// One cell of a table row.
    /// </summary>
    public class TableFieldValue
    {
        public TableFieldValue(string columnId, string value, string derivedValue)
        {
            ColumnId = columnId;
            Value = value;
            DerivedValue = derivedValue;
        }

        public string ColumnId { get; }
        public string Value { get; }
        public string DerivedValue { get; }
    }

    public class RuleResult
    {
        public RuleResult(Rule rule, bool isValid)
        {
            Rule = rule;
            IsValid = isValid;
        }

        public Rule Rule { get; }
        public bool IsValid { get; }
    }

    /// <summary>
    /// The rules' results for one value of a field.
    /// </summary>
    public class FieldValueResult
    {
        public FieldValueResult(FieldValue value, bool isValid, List<RuleResult> results)
        {
            Value = value;
            IsValid = isValid;
            Results = results;
        }

        public FieldValue Value { get; }
        public bool IsValid { get; }
        public List<RuleResult> Results { get; }
    }

    /// <summary>
    /// The outcome of a field's rule set: its values' results and the rules that failed; a table column's result also
    /// names its row and table.
    /// </summary>
    public class RuleSetResult
    {
        public RuleSetResult(string fieldId, FieldType fieldType, Criticality criticality, bool isValid, List<FieldValueResult> values, List<Rule> failedRules, int? rowIndex, string tableFieldId)
        {
            FieldId = fieldId;
            FieldType = fieldType;
            Criticality = criticality;
            IsValid = isValid;
            Values = values;
            FailedRules = failedRules;
            RowIndex = rowIndex;
            TableFieldId = tableFieldId;
        }

        public string FieldId { get; }
        public FieldType FieldType { get; }
        public Criticality Criticality { get; }
        public bool IsValid { get; }
        public List<FieldValueResult> Values { get; }
        public List<Rule> FailedRules { get; }
        public int? RowIndex { get; }
        public string TableFieldId { get; }
    }
}
