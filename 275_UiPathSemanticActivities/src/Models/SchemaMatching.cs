/*
 * Describes how the elements of a source schema map onto a target schema, keeping disabled pairs
 * apart from the active mappings. The factories build matchings three ways: positional or
 * key-based direct matching, an empty matching with no pairs, and an all-or-nothing identifier
 * match. That last one tries source-to-target coverage first and target-to-source second.
 * Assigning a different SourceSchema instance resets PrefetchCount to 1.
 */
using System;
using System.Linq;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;

namespace UiPath.Semantic.Activities.Models;

internal class SchemaMatching
{
    private Schema? _sourceSchema;
    /// <summary>
    /// All (SOURCE -> TARGET) mapped elements.
    /// This contains elements (also) from subtables.
    /// </summary>
    public SchemaMatchingElement[] Mappings { get; set; } = Array.Empty<SchemaMatchingElement>();
    /// <summary>
    /// Source is the UI that the values will be extracted from.
    /// </summary>
    public Schema? SourceSchema
    {
        get => _sourceSchema;
        set
        {
            // Assigning the same instance again is ignored, so PrefetchCount keeps its current
            // value.
            if (ReferenceEquals(_sourceSchema, value))
            {
                return;
            }

            _sourceSchema = value;
            PrefetchCount = 1;
        }
    }

    public Schema TargetSchema { get; init; }
    public SchemaMatchingOrigin Origin { get; set; }
    /// <summary>
    /// All @(SOURCE- TARGET) disabled pair mappings or @(SOURCE-null) null - (TARGET) disabled pair mappings.
    /// These will not be snapped but will still be saved.
    /// </summary>
    public SchemaMatchingElement[] DisabledMappings { get; set; } = Array.Empty<SchemaMatchingElement>();
    public int PrefetchCount { get; set; } = 1;

    public static SchemaMatching CreateDirectMatching(Schema source, Schema target, DirectMatchingType matchingType = DirectMatchingType.ByIndex)
    {
        var targetElements = target.GetElements().ToArray();

        Func<ISchemaElement, int, ISchemaElement?> matchingFunction = matchingType switch
        {
            DirectMatchingType.ByIndex => (_, index) => targetElements.ElementAt(index),
            DirectMatchingType.ByKey => (sourceElement, _) => targetElements.FirstOrDefault(te => string.Equals(sourceElement.Key, te.Key, StringComparison.OrdinalIgnoreCase)),
            _ => throw new ArgumentOutOfRangeException(nameof(matchingType), matchingType, null),
        };

        return new SchemaMatching
        {
            SourceSchema = source,
            TargetSchema = target,
            Mappings = targetElements.Any()
                ? source.GetElements().Select((e, idx) => new SchemaMatchingElement
                    {
                        SourceElement = e,
                        TargetElement = matchingFunction(e, idx),
                        Score = 1
                    })
                    .ToArray()
                : Array.Empty<SchemaMatchingElement>(),
            Origin = SchemaMatchingOrigin.Direct,
        };
    }

    public static SchemaMatching CreateEmptyMatching(Schema source, Schema target) => new()
    {
        SourceSchema = source,
        TargetSchema = target,
    };

    /// <summary>
    /// Returns a direct matching only when one side's lowercased identifiers are all present on the
    /// other side; otherwise returns null. Example: source {a,b} and target {A,B,C} give a→A and
    /// b→B. Source {a,d} and target {A,B} cover each other neither way, so the result is null.
    /// </summary>
    public static SchemaMatching? TryCreateDirectMatchingKeyBased(Schema source, Schema target)
    {
        var targetElements = target.GetElements().ToArray();
        var sourceElements = source.GetElements().ToArray();

        // ToDictionary throws if two target identifiers differ only by case, since the keys are
        // lowercased.
        var targetDct = targetElements.ToDictionary(e => e.GetIdentifier().ToLowerInvariant());

        // This check runs first, so when the two sides cover each other the pairs follow source
        // order and keep the default Score of 1.
        if (sourceElements.All(e => targetDct.ContainsKey(e.GetIdentifier().ToLowerInvariant())))
        {
            return new SchemaMatching
            {
                SourceSchema = source,
                TargetSchema = target,
                Mappings = sourceElements.Select(se => new SchemaMatchingElement
                {
                    SourceElement = se,
                    TargetElement = targetDct[se.GetIdentifier().ToLowerInvariant()],
                }).ToArray(),
                Origin = SchemaMatchingOrigin.Direct,
            };
        }

        var sourceDct = sourceElements.ToDictionary(e => e.GetIdentifier().ToLowerInvariant());

        // In this fallback, each target identifier must exist in the source; the pairs follow
        // target order, and extra source elements stay unmapped.
        if (targetElements.All(e => sourceDct.ContainsKey(e.GetIdentifier().ToLowerInvariant())))
        {
            return new SchemaMatching
            {
                SourceSchema = source,
                TargetSchema = target,
                Mappings = targetElements.Select(te => new SchemaMatchingElement
                {
                    SourceElement = sourceDct[te.GetIdentifier().ToLowerInvariant()],
                    TargetElement = te,
                }).ToArray(),
                Origin = SchemaMatchingOrigin.Direct,
            };
        }

        return null;
    }
}
