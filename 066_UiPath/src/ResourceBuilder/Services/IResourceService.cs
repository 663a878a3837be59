using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Services;

/// <summary>
/// Resources that other resources use through bindings or references are hidden from the visible
/// set.
/// </summary>
public interface IResourceService
{
    /// <summary>
    /// Filters the visible resources meaning the resources that aren't being used by other resources (bindings or references)
    /// </summary>
    Task<IEnumerable<ResourceDefinition>> FilterVisibleAsync(IEnumerable<ResourceDefinition> resources, CancellationToken cancellationToken);

    /// <summary>
    /// Set additional resource properties from Orchestrator metadata to be used in the solutionResource.json file.
    /// </summary>
    void SetResourceProperties(SolutionResourceEntity solutionResourceEntity,
        IDictionary<ResourceIdentifier, ResourceMetadataVersion> resourceMetadataVersionsDict,
        Dictionary<string, ServiceTranslations> translations, HashSet<string> artefactResourceKeys = null);
}
