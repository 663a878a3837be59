using UiPath.ResourceBuilder.Handlers.Overwrites;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Models.Request;

namespace UiPath.ResourceBuilder.Helpers;

/// <summary>
/// Turns resource references and definitions into export payloads and enhanced definitions for
/// import.
/// </summary>
public interface IImportResourceHelper
{
    /// <summary>
    /// Exports a resource based on the provided resource reference.
    /// </summary>
    Task<FpsExportPayload> ExportResourceAsync(ResourceReferenceModel resourceReference,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Converts a list of <see cref="ResourceDefinition"/> objects into a list of <see cref="EnhancedResourceDefinition"/> objects.
    /// </summary>
    Task<List<EnhancedResourceDefinition>> MapToResourceDefinitionsAsync(
        List<ResourceDefinition> resourceDefinitions, CancellationToken cancellationToken);

    /// <summary>
    /// Exports a resource with overwrites.
    /// </summary>
    Task<EnhancedResourceDefinition> ExportResourceOverwriteAsync(ResourceDefinition resource,
        Overwrite resourceOverwrite, CancellationToken cancellationToken);
}
