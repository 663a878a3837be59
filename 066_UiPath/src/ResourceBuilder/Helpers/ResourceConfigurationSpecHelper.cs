using System.Collections.Concurrent;
using System.Collections.Generic;
using UiPath.Solutions.Core.Abstractions;
using System.Collections.Immutable;
using System.Linq;
using System;

namespace UiPath.ResourceBuilder.Helpers;

/// <summary>
/// Provides helper methods and property lists for resource configuration specifications.
/// </summary>
public class ResourceConfigurationSpecHelper
{
    /// <summary>
    /// Gets the set of properties that are excluded from validation and configuration.
    /// </summary>
    public static ImmutableHashSet<string> ExcludedProperties { get; } = ImmutableHashSet.CreateRange<string>(StringComparer.OrdinalIgnoreCase, [
        "name",
    ]);

    /// <summary>
    /// Gets the set of properties that cannot be edited after initial creation.
    /// </summary>
    public static ImmutableHashSet<string> NonEditableProperties { get; } = ImmutableHashSet.CreateRange<string>(StringComparer.OrdinalIgnoreCase, [
        "type",
    ]);

    /// <summary>
    /// Determines whether the specified property is excluded from validation and configuration.
    /// </summary>
    /// <param name="property">The property name to check.</param>
    /// <returns><c>true</c> if the property is excluded; otherwise, <c>false</c>.</returns>
    public static bool IsExcludedProperty(string property)
    {
        // The lookup ignores case, so "Name" and "NAME" also count as excluded.
        return ExcludedProperties.Contains(property);
    }

    /// <summary>
    /// Determines whether the specified property cannot be edited after initial creation.
    /// </summary>
    /// <param name="property">The property name to check.</param>
    /// <returns><c>true</c> if the property cannot be edited; otherwise, <c>false</c>.</returns>
    public static bool IsNonEditableProperty(string property)
    {
        // Matching ignores case, the same way as for excluded properties.
        return NonEditableProperties.Contains(property);
    }

    /// <summary>
    /// Sets the name property to the specified excluded value.
    /// </summary>
    /// <param name="spec">The resource specification dictionary to modify.</param>
    /// <param name="excludedValue">The value to set for excluded properties.</param>
    public static void SetExcludedSpecProperties(IDictionary<string, object?> spec, string excludedValue)
    {
        // This writes only "name", the single entry in ExcludedProperties. The two must be kept in
        // step if that set grows.
        spec["name"] = excludedValue;
    }

    /// <summary>
    /// Returns a masked copy of the specification where secret properties are replaced with placeholders.
    /// </summary>
    /// <param name="propertiesMetadata">Metadata for all resource properties.</param>
    /// <param name="spec">The resource specification dictionary to mask.</param>
    /// <returns>A new dictionary with secret properties masked.</returns>
    public static Dictionary<string, object?> GetMaskedSecretSpecProperties(IDictionary<string, ResourcePropertyMetadata> propertiesMetadata, IDictionary<string, object?> spec)
    {
        // The copy is shallow: values that are not masked are the same objects as in the input
        // spec.
        var maskedSpec = spec.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        foreach (var prop in spec)
        {
            // Only properties whose metadata marks them as secret are masked. Null secrets stay
            // null, so an unset secret can still be told apart from a set one.
            if (propertiesMetadata.TryGetValue(prop.Key, out var metadata) &&
                metadata.IsSecretProperty &&
                prop.Value != null)
            {
                maskedSpec[prop.Key] = Placeholders.SecretValue;
            }
        }

        return maskedSpec;
    }
}
