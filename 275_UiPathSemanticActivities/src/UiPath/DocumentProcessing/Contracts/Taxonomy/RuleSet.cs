/*
 * Pairs a criticality level with the rules that a field's RuleSet holds.
 */
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;

namespace UiPath.DocumentProcessing.Contracts.Taxonomy;

[ExcludeFromCodeCoverage, PublicAPI]
internal class RuleSet
{
    public Criticality Criticality { get; set; }
    public Rule[] Rules { get; set; }
}
