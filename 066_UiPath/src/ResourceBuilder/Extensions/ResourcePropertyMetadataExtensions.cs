/*
 * Defines the lowercase "name" property key and a case-insensitive test for whether a property
 * metadata entry is that key.
 */
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Extensions;

public static class ResourcePropertyMetadataExtensions
{
    public const string NameProperty = "name";

    public static bool IsNameProperty(this ResourcePropertyMetadata property)
        => string.Equals(property.Property, NameProperty, StringComparison.OrdinalIgnoreCase);
}
