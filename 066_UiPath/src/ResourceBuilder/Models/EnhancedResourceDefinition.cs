/*
 * Pairs a resource definition with its version metadata and treats that metadata as a schema over
 * the inherited Spec values. The metadata entries mark which Spec properties are file references,
 * secrets or references to other resources, and the methods read or rewrite Spec in place on that
 * basis. Calling CleanupSecretProperties before FillInSecrets leaves nothing to fill, because a
 * null value never parses as a Guid.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.Solutions.Core.Abstractions;
using UiPath.Solutions.Core.Abstractions.Domain.ValueObjects;

namespace UiPath.ResourceBuilder.Models;

public class EnhancedResourceDefinition : ResourceDefinition
{
    private readonly ResourceMetadataVersion _metadata;

    [SetsRequiredMembers]
    public EnhancedResourceDefinition(ResourceDefinition resourceDefinition, ResourceMetadataVersion resourceMetadata)
    : base(resourceDefinition)
    {
        _metadata = resourceMetadata;
    }

    [SetsRequiredMembers]
    public EnhancedResourceDefinition(EnhancedResourceDefinition resourceConfiguration)
        : this(resourceConfiguration, resourceConfiguration._metadata) { }

    /// <summary>
    /// Any scope other than Tenant counts as a folder resource, not just one named folder scope.
    /// </summary>
    public bool IsFolderResource => _metadata.Scope != ResourceScope.Tenant;

    public bool SaveFileAtDesignTime => _metadata.SaveFileAtDesignTime;

    public bool VisibleInDesigner => _metadata.VisibleInDesigner;

    /// <summary>
    /// Only file-reference properties with a non-null Spec value are returned, mapped from property
    /// name to the value's ToString text.
    /// </summary>
    public Dictionary<string, string> GetFileReferences()
    {
        return _metadata.Spec
            .ToList()
            .Where(x => x.IsFileReferenceProperty)
            .Where(x => x?.Property != null && Spec.ContainsKey(x.Property) && Spec[x.Property] != null)
            .ToDictionary(x => x.Property, x => Spec[x.Property]?.ToString());
    }

    /// <summary>
    /// Remove properties from Package metadata that are not defined in schema to avoid metadata injection issues.
    /// </summary>
    public void RemoveUnknownProperties() {
        // Spec keys match schema entries ignoring case, so a key "Name" survives when the schema
        // lists "name"; keys with no match are removed.
        var propertiesNotInSchema = Spec.Keys.Where(prop => !Array.Exists(_metadata.Spec, m => string.Equals(prop, m.Property, StringComparison.OrdinalIgnoreCase)));
        foreach(var toRemove in propertiesNotInSchema)
        {
            Spec.Remove(toRemove);
        }
    }

    public void CleanupSecretProperties()
    {
        // Secret keys stay in Spec with a null value rather than being removed.
        var secrets = _metadata.Spec.Where(x => x.IsSecretProperty).Where(x => Spec.ContainsKey(x.Property));
        foreach (var property in secrets.Select(x => x.Property))
        {
            Spec[property] = null;
        }
    }

    public IEnumerable<ResourcePropertyMetadata> GetSecretProperties()
    {
        return _metadata.Spec.Where(x => x.IsSecretProperty);
    }

    /// <summary>
    /// A secret value that parses as a Guid is replaced by that Guid's entry in secretValues, or by
    /// null when it has none; a value that doesn't parse, null included, is left as it is.
    /// </summary>
    public void FillInSecrets(Dictionary<Guid, string> secretValues)
    {
        var specWithSecretProperties = _metadata.Spec.Where(x => x.IsSecretProperty)
            .Select(x => x.Property)
            .Where(Spec.ContainsKey);
        foreach (var property in specWithSecretProperties)
        {
            var secretId = Spec[property]?.ToString();

            if (Guid.TryParse(secretId?.ToString(), out var secretGuid))
            {
                Spec[property] = secretValues.GetValueOrDefault(secretGuid);
            }
        }
    }

    /// <summary>
    /// The resource's own Key and every reference key found in newKeys are remapped; keys absent
    /// from newKeys keep their old value.
    /// </summary>
    public void UpdateReferences(Dictionary<string, string> newKeys)
    {
        if (newKeys.TryGetValue(Key, out var newKey))
        {
            Key = newKey;
        }

        foreach (var specProperty in GetReferenceProperties())
        {
            if (Spec.TryGetValue(specProperty.Property, out var specValue))
            {
                var property = new ResourceProperty(specProperty.Property, specValue);
                var references = property.GetReferences();

                if (references.Count == 0)
                {
                    continue;
                }

                foreach (var reference in references)
                {
                    if (reference.Key is not null && newKeys.TryGetValue(reference.Key, out var key))
                    {
                        reference.Key = key;
                    }
                }

                // The value is rewritten even when no key changed: single-reference properties
                // keep only the first reference, others a list of all of them.
                Spec[specProperty.Property] = specProperty.IsSingleReferenceProperty
                    ? references[0].ToObject()
                    : references.Select(x => x.ToObject()).ToList<ReferencePropertyValueObject>();
            }
        }
    }

    public IEnumerable<ResourcePropertyMetadata> GetReferenceProperties()
    {
        return _metadata.Spec.Where(x => x.IsAnyReferenceProperty && !x.IsFileReferenceProperty);
    }

    /// <summary>
    /// Property names are compared as written; "name" is always added even when the schema lacks
    /// it.
    /// </summary>
    public HashSet<string> GetExcludedProperties()
    {
        var excludedProps = GetReferenceProperties()
            .Select(x => x.Property)
            .ToHashSet();

        excludedProps.Add("name");

        excludedProps.UnionWith(
            GetSecretProperties()
                .Select(x => x.Property)
                .ToHashSet());

        return excludedProps;
    }
}
