/*
 * A key and value pair, held in a taxonomy field's Metadata array.
 */
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;

namespace UiPath.DocumentProcessing.Contracts.Taxonomy;

[ExcludeFromCodeCoverage, PublicAPI]
internal class MetadataEntry
{
    public string Key { get; set; }

    public string Value { get; set; }
}
