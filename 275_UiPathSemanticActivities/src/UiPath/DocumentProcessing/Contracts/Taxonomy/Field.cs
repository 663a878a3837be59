/*
 * Describes a taxonomy field through settable properties: id, name, type, a multi-value flag,
 * nested component fields, set values, metadata entries and a rule set.
 */
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;

namespace UiPath.DocumentProcessing.Contracts.Taxonomy;

[ExcludeFromCodeCoverage, PublicAPI]
internal class Field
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
}
