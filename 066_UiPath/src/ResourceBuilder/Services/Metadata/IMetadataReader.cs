using UiPath.ResourceBuilder.Models.Response;
using UiPath.ResourceBuilder.Services.Translations;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Services.Metadata;

/// <summary>
/// The resource metadata comes from Orchestrator.
/// </summary>
public interface IMetadataReader
{
    /// <summary>
    /// Gets the metadata information from Orchestrator, including resource definitions for Solutions.
    /// </summary>
    Task<List<ResourceMetadata>> GetAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets the metadata information from Orchestrator, including resource definitions for Solutions, ordered according to the precedence defined in the metadata.
    /// </summary>
    Task<IList<ResourceMetadata>> GetOrderedAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets metadata information for a Solutions resource.
    /// </summary>
    Task<ResourceMetadata> GetResourceMetadataAsync(ResourceIdentifier identifier, CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets the version of a given resource.
    /// </summary>
    Task<ResourceMetadataVersion> GetVersionAsync(ResourceIdentifier identifier, CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets resource properties metadata for a list of resources.
    /// </summary>
    Task<Dictionary<ResourceIdentifier, ResourcePropertyMetadata[]>> GetMetadataPropertiesAsync(
        IEnumerable<ResourceIdentifier> resourceIdentifiers, CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets a list of resource identifiers that are hidden, meaning they cannot be imported because no import strategy can solve the dependency. Eg: package is artefact and can't be build from a template.
    /// </summary>
    Task<IEnumerable<ResourceIdentifier>> GetHiddenResourcesAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets a dictionary of resource identifiers and their metadata versions from Orchestrator.
    /// </summary>
    Task<Dictionary<ResourceIdentifier, ResourceMetadataVersion>> GetResourcesMetadataAsync(IEnumerable<ResourceIdentifier> resourceIdentifiers, CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets the service name for a resource given its kind and type.
    /// </summary>
    Task<string> GetServiceNameAsync(string kind, string type, CancellationToken cancellationToken);
    
    /// <summary>
    /// Gets resource properties metadata for a single resource.
    /// </summary>
    Task<ResourcePropertyMetadata[]> GetMetadataPropertiesAsync(ResourceIdentifier resourceIdentifier, CancellationToken cancellationToken = default);
}
