namespace UiPath.DocumentProcessing.Contracts.Taxonomy
{
    /// <summary>
    /// A taxonomy field; a table's columns are its components.
    /// </summary>
    public class Field
    {
        public string FieldId { get; set; }
        public string FieldName { get; set; }
        public bool IsMultiValue { get; set; }
        public FieldType Type { get; set; }
        public string DeriveFieldsFormat { get; set; }
        public Field[] Components { get; set; }
        public string[] SetValues { get; set; }
        public MetadataEntry[] Metadata { get; set; }
        public RuleSet RuleSet { get; set; }
        public string DefaultValue { get; set; }
    }

    /// <summary>
    /// The business rules of a field, combined by the first rule's logical operator.
    /// </summary>
    public class RuleSet
    {
        public Criticality Criticality { get; set; }
        public Rule[] Rules { get; set; }
    }

    public class Rule
    {
        public string Name { get; set; }
        public RuleType Type { get; set; }
        public LogicalOperator LogicalOperator { get; set; }
        public ComparisonOperator ComparisonOperator { get; set; }
        public string Expression { get; set; }
        public string[] SetValues { get; set; }
    }

    public enum RuleType
    {
        Mandatory,
        IsEmpty,
        Regex,
        StartsWith,
        EndsWith,
        Contains,
        FixedLength,
        Email,
        Numeric,
        Date,
        Set,
        BooleanExpression
    }

    public enum LogicalOperator
    {
        AND,
        OR
    }

    public enum ComparisonOperator
    {
        Equal,
        NotEqual,
        GreaterThan,
        GreaterThanOrEqual,
        LessThan,
        LessThanOrEqual
    }

    /// <summary>
    /// How much a failed rule set weighs; no file names its members, so only its numeric values travel.
    /// </summary>
    public enum Criticality
    {
        Must = 1,
        Should = 2
    }
}
