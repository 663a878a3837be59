using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Services;

/// <summary>
/// Mutates the spec dictionary that is passed in rather than returning a new one.
/// </summary>
public interface IArtifactResourceSpecEnhancer
{
    /// <summary>
    /// Enhances the spec of a resource with additional metadata.
    /// </summary>
    Task EnhanceSpecAsync(ISolutionContext context, ResourceDefinition resource,
        Dictionary<string, ResourcePropertyMetadata> propertiesMetadata,
        Dictionary<string, object> spec, CancellationToken cancellationToken = default);
}
