/*
 * Turns IMetadataReader results into lookup shapes: property metadata for one resource as a
 * case-insensitive dictionary keyed by property name, and secret properties for one or many
 * resources keyed by identifier. The IResource overload and the single-identifier overload only
 * convert their input and delegate to the other overload.
 */
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Services.Metadata;

public static class MetadataReaderExtensions
{
    public static Task<Dictionary<string, ResourcePropertyMetadata>> GetPropertyMetadataAsDictionaryAsync(this IMetadataReader metadataReader, IResource resource, CancellationToken cancellationToken = default)
    {
        return metadataReader.GetPropertyMetadataAsDictionaryAsync(resource.ToResourceIdentifier(), cancellationToken);
    }

    public static async Task<Dictionary<string, ResourcePropertyMetadata>> GetPropertyMetadataAsDictionaryAsync(this IMetadataReader metadataReader, ResourceIdentifier identifier, CancellationToken cancellationToken = default)
    {
        var metadata = await metadataReader.GetMetadataPropertiesAsync(identifier, cancellationToken);
        // Keys ignore case, so two properties named "Url" and "url" collide and ToDictionary
        // throws ArgumentException.
        var result = metadata.ToDictionary(x => x.Property, StringComparer.OrdinalIgnoreCase);
        return result;
    }

    public static async Task<Dictionary<ResourceIdentifier, IEnumerable<ResourcePropertyMetadata>>> GetSecretPropertiesAsync(this IMetadataReader metadataReader, IEnumerable<ResourceIdentifier> resourceIdentifiers, CancellationToken cancellationToken = default)
    {
        var resourceMetadata = await metadataReader.GetMetadataPropertiesAsync(resourceIdentifiers, cancellationToken);
        // Each resource the reader returns keeps its entry even when it has no secrets. The Where
        // is lazy, so the filter runs again each time a value is enumerated.
        return resourceMetadata.ToDictionary(x => x.Key, x=> x.Value.Where(p=>p.IsSecretProperty));
    }
    
    public static Task<Dictionary<ResourceIdentifier, IEnumerable<ResourcePropertyMetadata>>> GetSecretPropertiesAsync(this IMetadataReader metadataReader, ResourceIdentifier resourceIdentifier, CancellationToken cancellationToken = default)
    {
        return metadataReader.GetSecretPropertiesAsync([resourceIdentifier], cancellationToken);
    }
}
