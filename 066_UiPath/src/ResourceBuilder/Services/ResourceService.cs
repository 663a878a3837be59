/*
 * Matches solution resources against metadata from an IMetadataReader. FilterVisibleAsync builds
 * an identifier for each resource and fetches all their metadata in one call. It keeps only
 * resources whose metadata exists and is marked visible in the designer, and copies each with
 * ApiVersion taken from that metadata's version Uri. SetResourceProperties fills an entity's kind
 * display name from translations and marks whether the entity belongs to the local project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.Solutions.Core;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Services;

public class ResourceService : IResourceService
{
    private readonly IMetadataReader _metadataReader;

    public ResourceService(IMetadataReader metadataReader)
    {
        _metadataReader = metadataReader;
    }

    /// <summary>
    /// Filters the list of resources, by using the provided 'metadataReader', returning only those that are used in the designer.
    /// </summary>
    /// <param name="resources">The list of resources of a solution.</param>
    /// <param name="cancellationToken"></param>
    /// <returns>Filtered list of resources.</returns>
    public async Task<IEnumerable<ResourceDefinition>> FilterVisibleAsync(IEnumerable<ResourceDefinition> resources, System.Threading.CancellationToken cancellationToken)
    {
        // Both identifier flags are false here and in the lookups below. The keys must be built
        // the same way, or TryGetValue and the indexer would miss.
        var resourceMetadataKeys = resources.Select(x => x.ToResourceIdentifier(false, false)).ToList();

        var resourcesMetadata = await _metadataReader.GetResourcesMetadataAsync(resourceMetadataKeys, cancellationToken);

        // The query is lazy, so filtering and copying run only when the caller enumerates the
        // result. The indexer in Select only reaches keys that Where has already found.
        return resources
            .Where(x => resourcesMetadata.TryGetValue(x.ToResourceIdentifier(false, false), out var metadataVersion) && metadataVersion.VisibleInDesigner)
            .Select(rm => new ResourceDefinition(rm) { ApiVersion = resourcesMetadata[rm.ToResourceIdentifier(false, false)].Version.Uri! });
    }

    public void SetResourceProperties(SolutionResourceEntity solutionResourceEntity, IDictionary<ResourceIdentifier, ResourceMetadataVersion> resourceMetadataVersionsDict, Dictionary<string, ServiceTranslations> translations, HashSet<string>? artefactResourceKeys = null)
    {
        // The key includes the entity's ApiVersion. Metadata for another version of the same kind
        // and type is not matched, and the display name is then left unchanged.
        var resourceIdentifier = new ResourceIdentifier(solutionResourceEntity.Kind!, solutionResourceEntity.Type, solutionResourceEntity.ApiVersion);
        if (resourceMetadataVersionsDict.TryGetValue(resourceIdentifier, out var resourceMetadata))
        {
            solutionResourceEntity.ResourceKindDisplayName =
                ServiceTranslations.GetResourceKindDisplayName(translations, resourceMetadata.ToServiceName(), solutionResourceEntity.Kind!);
        }

        // With no key set, every entity counts as local. Otherwise only listed keys count: key "a"
        // with set {"a","b"} gives true.
        solutionResourceEntity.LocalProjectResource = artefactResourceKeys == null || artefactResourceKeys.Contains(solutionResourceEntity.Key);
    }
}
