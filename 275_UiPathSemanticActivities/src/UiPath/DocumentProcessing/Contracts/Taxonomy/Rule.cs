/*
 * One rule: a name, a rule type, logical and comparison operators, an expression string and set
 * values; RuleSet holds an array of these.
 */
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;

namespace UiPath.DocumentProcessing.Contracts.Taxonomy;

[ExcludeFromCodeCoverage, PublicAPI]
internal class Rule
{
    public string Name { get; set; }
    public RuleType Type { get; set; }
    public LogicalOperator LogicalOperator { get; set; }
    public ComparisonOperator ComparisonOperator { get; set; }
    public string Expression { get; set; }
    public string[] SetValues { get; set; }
}
