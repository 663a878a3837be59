/*
 * Turns a resource reference into a payload for a first-party service (FPS) export, holding
 * resource definitions, overwrite records and file definitions, and pulls in dependencies level by
 * level. The public export resolves the owning service from metadata. It exports the resource,
 * then follows dependencies recursively, grouping each level's requests by service. Every exported
 * batch goes through ProcessExportPayload, which fills the payload and records keys in
 * _existingResourceKeys. BuildDependencyIdentifiersAsync reads that set to skip resources already
 * exported, so the set is shared, changing state that lasts for the life of the instance. The
 * overwrite path exports one resource again and returns null on every failure instead of throwing.
 */
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Clients.FirstPartyService;
using UiPath.ResourceBuilder.Clients.ResourceCatalog;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Localization;
using UiPath.ResourceBuilder.Mappings;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.Enums;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Models.Helpers;
using UiPath.ResourceBuilder.Models.Helpers.Extensions;
using UiPath.ResourceBuilder.Models.Internal;
using UiPath.ResourceBuilder.Models.Request;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.Solutions.Core.Abstractions;
using UiPath.Solutions.Core.Abstractions.Models;
using UiPath.Solutions.Core.Extensions;

namespace UiPath.ResourceBuilder.Helpers;

/// <summary>
/// Contains method which are used in the flow of importing a resource into a project folder
/// </summary>
public class ImportResourceHelper : IImportResourceHelper
{
    /// <summary>
    /// Kind/type pairs that ProcessExportPayload leaves out of the payload. With the single entry,
    /// connected event triggers are dropped while other trigger types pass through.
    /// </summary>
    private static readonly HashSet<ResourceIdentifier> _excludedResourceIdentifiers =
    [
        // Ignore connected event triggers, handle regular triggers only
        new ResourceIdentifier("trigger", "connectedEventTrigger")
    ];

    private readonly IMetadataReader _metadataReader;
    private readonly IFirstPartyServiceClientProxy _fpsClientProxy;
    private readonly ILogger<ImportResourceHelper> _logger;
    private readonly IResourceCatalogClientProxy _resourceCatalogClientProxy;
    /// <summary>
    /// Keys of every resource returned by an export so far, filled at the end of
    /// ProcessExportPayload. It uses the default case-sensitive comparer. It is never cleared, so
    /// keys from earlier calls on this instance still stop those resources from being exported
    /// again as dependencies.
    /// </summary>
    private readonly HashSet<string> _existingResourceKeys;

    /// <summary>
    /// Initializes a new instance of the <see cref="ImportResourceHelper"/> class.
    /// </summary>
    public ImportResourceHelper(IMetadataReader metadataReader, IFirstPartyServiceClientProxy fpsClientProxy, ILogger<ImportResourceHelper> logger, IResourceCatalogClientProxy resourceCatalogReader)
    {
        _metadataReader = metadataReader;
        _fpsClientProxy = fpsClientProxy;
        _logger = logger;
        _resourceCatalogClientProxy = resourceCatalogReader;
        _existingResourceKeys = new HashSet<string>();
    }

    /// <summary>
    /// Exports the resource and its dependencies into a Fps payload object
    /// </summary>
    /// <returns>A task representing the asynchronous operation.</returns>
    public async Task<FpsExportPayload> ExportResourceAsync(ResourceReferenceModel resourceReference, CancellationToken cancellationToken = default)
    {
        // The service name decides which FPS service exports the resource. A null result means the
        // kind/type pair is not in the metadata.
        string serviceName = await _metadataReader.GetServiceNameAsync(resourceReference.Kind, resourceReference.Type, cancellationToken);

        if (serviceName is null)
        {
            _logger.LogError("Resource kind {Kind} or type {Type} are invalid solution resource metadata identifiers", resourceReference.Kind, resourceReference.Type);
            throw new BadRequestException("2014", LocalizableMessage.CreateString(nameof(Resource.InvalidResourceMetadataIdentifier)));
        }

        // The private overload throws instead of returning null, so the null check below is an
        // extra guard around it.
        var exportResourceResult = await ExportResourceAsync(resourceReference, serviceName, cancellationToken);

        if (exportResourceResult == null)
        {
            _logger.LogError("Failed to export resource {ResourceReferenceKey} from {ServiceName}", resourceReference.Key, serviceName);
            throw new InvalidOperationException($"Failed to export resource {resourceReference.Key} from {serviceName}");
        }

        return exportResourceResult;
    }

    /// <summary>
    /// Maps a list of ResourceDefinition objects to a list of EnhancedResourceDefinition objects by fetching their metadata versions.
    /// </summary>
    /// <param name="resourceDefinitions">The list of ResourceDefinition objects to map.</param>
    /// <param name="cancellationToken">A CancellationToken to observe while waiting for the task to complete.</param>
    /// <returns>A list of EnhancedResourceDefinition objects representing the mapped resource definitions.</returns>
    public async Task<List<EnhancedResourceDefinition>> MapToResourceDefinitionsAsync(
        List<ResourceDefinition> resourceDefinitions, CancellationToken cancellationToken)
    {
        // The lookup is built from the same identifiers, so each definition finds its metadata by
        // identifier below. The output keeps the input order.
        var resourceMetadataMap = await _metadataReader.GetResourcesMetadataAsync(resourceDefinitions.Select(x => x.ToResourceIdentifier()), cancellationToken);

        var resources = new List<EnhancedResourceDefinition>();
        resources.AddRange(resourceDefinitions
            .Select(x => new EnhancedResourceDefinition(x, resourceMetadataMap[x.ToResourceIdentifier()])));
        return resources;
    }

    /// <summary>
    /// Called when re-importing 3pp solution to overwrite a solution resource
    /// Exports the resource JSON payload based on the overwritten project folder path
    /// Only for resources of kind 'Reference' -> third party resources
    /// </summary>
    /// <param name="resource"> Resource definition object </param>
    /// <param name="resourceOverwrite"> Overwrites data of a resource export from UiPath Project/ code </param>
    /// <param name="cancellationToken"> Cancellation token </param>
    /// <returns>A task representing the asynchronous operation.</returns>
    public async Task<EnhancedResourceDefinition?> ExportResourceOverwriteAsync(
        ResourceDefinition resource,
        Overwrite resourceOverwrite,
        CancellationToken cancellationToken)
    {
        _logger.LogInformation("Exporting resource overwrite for resource {ResourceKey} of kind {Kind} and type {Type}",
            resource.Key, resource.Kind, resource.Type);

        // The property pattern also matches a null overwrite, so null and any type other than
        // Reference both return null here.
        if (resourceOverwrite is not { Type: OverwriteType.Reference })
        {
            _logger.LogInformation($"Resource overwrite is null or it is not of type {nameof(OverwriteType.Reference)}");
            return null;
        }

        // Only the first character is lowercased to match metadata identifiers, for example
        // "Asset" becomes "asset". A missing kind becomes an empty string, while a missing type
        // stays null and is passed on as is.
        var resourceKind = resource.Kind?.ToLowerFirstChar() ?? string.Empty;
        var resourceType = resource.Type?.ToLowerFirstChar();

        string? serviceName = await _metadataReader.GetServiceNameAsync(resourceKind, resourceType, cancellationToken);

        if (serviceName is null)
        {
            _logger.LogInformation("Resource kind {Kind} or type {Type} are invalid solution resource metadata identifiers", resourceKind, resourceType);
            return null;
        }

        _logger.LogInformation("Exporting resource {ResourceReferenceKey} from {ServiceName}", resourceOverwrite.ResourceKey, serviceName);

        // The folder comes from the overwrite, not from the resource definition, so the export
        // targets the folder recorded in that overwrite.
        var resourceReference = new ResourceReferenceModel
        {
            Key = resourceOverwrite.ResourceKey!,
            Kind = resourceKind,
            Type = resourceType!,
            Folder = new FolderInfo(resourceOverwrite.FolderFullyQualifiedName ?? string.Empty, resourceOverwrite.FolderKey)
            {
                Path = resourceOverwrite.FolderPath
            }
        };

        var exportModel = resourceReference.ToProjectResourceIdentifier(serviceName);

        try
        {
            var exportedResources = await _fpsClientProxy.ExportResourcesAsync(exportModel, cancellationToken);

            if (exportedResources == null)
            {
                _logger.LogInformation("Failed to export resource {ResourceReferenceKey} from {ServiceName}", resourceOverwrite.ResourceKey, serviceName);
                return null;
            }

            _logger.LogInformation("Resource {ResourceReferenceKey} from {ServiceName} was successfully exported", resourceOverwrite.ResourceKey, serviceName);

            // A new payload is used so that this re-export does not mix with an import payload.
            // ProcessExportPayload still adds the exported keys to _existingResourceKeys.
            var payload = new FpsExportPayload(new(), new(), new());

            ProcessExportPayload(payload, exportedResources, new[] { exportModel.ResourceIdentifier });

            var resourceDefinitionUpdateModel = await MapToResourceDefinitionsAsync(payload.ResourceDefinitions, cancellationToken);

            // The FPS export may return more than the requested resource, so the result is matched
            // by key, ignoring case. Null is returned when no key matches.
            return resourceDefinitionUpdateModel?.FirstOrDefault(r => r.Key.Equals(resourceOverwrite.ResourceKey, StringComparison.OrdinalIgnoreCase));
        }
        catch (Exception ex)
        {
            _logger.LogInformation("Failed to export resource {ResourceReferenceKey} from {ServiceName}: {ExceptionMessage}", resourceOverwrite.ResourceKey, serviceName, ex.Message);
            return null;
        }
    }

    private async Task<FpsExportPayload> ExportResourceAsync(ResourceReferenceModel resourceReference, string serviceName, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("ExportResourceAsync: Exporting resource {ResourceReferenceKey} from {ServiceName}", resourceReference.Key, serviceName);
        var exportModel = resourceReference.ToProjectResourceIdentifier(serviceName);
        var solutionResources = await _fpsClientProxy.ExportResourcesAsync(exportModel, cancellationToken)
            ?? throw new InvalidOperationException($"Failed to export resource {resourceReference.Key} from {serviceName}");

        var payload = new FpsExportPayload(new(), new(), new());

        // The payload is filled before the empty check below, so an empty export still runs
        // validation and file mapping before the NotFoundException.
        ProcessExportPayload(payload, solutionResources, new[] { exportModel.ResourceIdentifier });

        if (solutionResources.Resources.Count == 0)
        {
            _logger.LogInformation("ExportResourceAsync: No resources found when exporting resource {ResourceReferenceKey} from {ServiceName}", resourceReference.Key, serviceName);
            throw new NotFoundException("1002", LocalizableMessage.CreateString(nameof(Resource.SolutionResourceKeyNotFound), resourceReference.Key));
        }

        // Dependencies without a name are removed before the dependency walk, so they never
        // produce export requests.
        solutionResources.Resources.ForEach(r => r.Dependencies = r.Dependencies?.Where(d => !string.IsNullOrEmpty(d.Name)).ToList());

        await ExportDependenciesAsync(resourceReference, payload, solutionResources.Resources, cancellationToken);

        return payload;
    }

    /// <summary>
    /// One call handles one level of the dependency tree and then calls itself on the resources
    /// that level returned. The recursion ends when BuildDependencyIdentifiersAsync finds no keys
    /// missing from _existingResourceKeys. That set grows through each ProcessExportPayload call,
    /// so the walk does not loop over a cycle.
    /// </summary>
    private async Task ExportDependenciesAsync(ResourceReferenceModel resourceReference, FpsExportPayload payload, IEnumerable<FpsSolutionResourceOfDictionaryOfStringAndObject> resources, CancellationToken cancellationToken)
    {
        var distinctDependencies = await BuildDependencyIdentifiersAsync(resourceReference, resources, cancellationToken);

        if (distinctDependencies.Count == 0)
        {
            return;
        }

        // Group dependencies by service and rebuild resource identifiers
        var exportTasks = distinctDependencies.GroupBy(d => d.ServiceName.ToLower())
            .Select(g => _fpsClientProxy.ExportResourcesAsync(g, cancellationToken));
        var exportedDependencies = await Task.WhenAll(exportTasks);

        if (exportedDependencies is null)
        {
            _logger.LogError("Failed to export ResourceDependencies for resource {resourceReferenceKey}. No ResourceDependencies found.", resourceReference.Key);
            throw new InvalidOperationException($"Failed to export ResourceDependencies for resource {resourceReference.Key}");
        }

        var allExportedResources = new List<FpsSolutionResourceOfDictionaryOfStringAndObject>();
        foreach (var exportedDependency in exportedDependencies)
        {
            if (exportedDependency == null)
            {
                _logger.LogError("Failed to export ResourceDependencies for resource {resourceReferenceKey}. Dependency is null", resourceReference.Key);
                throw new InvalidOperationException($"Failed to export ResourceDependencies for resource {resourceReference.Key}");
            }

            allExportedResources.AddRange(exportedDependency.Resources);
            // Every dependency identifier of this level is passed in, not just the ones from this
            // service. Folder details are looked up by resource key, so keys from other services
            // are simply not matched.
            ProcessExportPayload(payload, exportedDependency, distinctDependencies.Select(x => x.ResourceIdentifier));
        }

        // Export dependencies recursively
        await ExportDependenciesAsync(resourceReference, payload, allExportedResources, cancellationToken);
    }

    private async Task<List<ProjectResourceIdentifier>> BuildDependencyIdentifiersAsync(
        ResourceReferenceModel resourceReference,
        IEnumerable<FpsSolutionResourceOfDictionaryOfStringAndObject> resources,
        CancellationToken cancellationToken)
    {
        // Each dependency not yet exported is paired with the resource that declared it. Pairs are
        // then deduplicated by key ignoring case, keeping the first. For example, if A depends on
        // "K1" and B on "k1", only (A, "K1") is kept. The check against _existingResourceKeys
        // itself is case-sensitive.
        var resourceDependencies = resources
            .Where(r => r.Dependencies != null)
            .SelectMany(x => x.Dependencies!.Where(a => !_existingResourceKeys.Contains(a.Key)).Select(d => (Resource: x, Dependency: d)))
            .GroupBy(x => x.Dependency.Key.ToLower())
            .Select(x => x.First())
            .ToList();

        if (resourceDependencies.Count == 0)
        {
            return new();
        }

        // Fetch folder key for dependencies
        var folderKeyMap = resourceDependencies
            .Where(x => x.Dependency.FolderKey is not null && x.Dependency.FolderKey != Guid.Empty)
            .ToDictionary(
                x => x.Dependency.Key,
                x => x.Dependency.FolderKey!.Value);

        var folderDetails = await _resourceCatalogClientProxy.MapEntityFolderInfoAsync(folderKeyMap, cancellationToken);

        // Map each resource dependencies to a ProjectResourceIdentifier
        return resourceDependencies
            .Select(x =>
            {
                // Modern assets and buckets dependencies need the exact folder location to be found
                // Other resource dependencies, must be added in the same folder of the current resource exported
                var folder = folderDetails.TryGetValue(x.Dependency.Key, out var folderDetail) && folderDetail is not null
                ? folderDetail
                : string.Equals(x.Resource.Kind, WellKnownKinds.AppVersion.ToString(), StringComparison.OrdinalIgnoreCase) && (x.Dependency.FolderKey is null || x.Dependency.FolderKey == Guid.Empty) ? null : resourceReference.Folder;
                // The namespace comes from the API version of the declaring resource, not of the
                // dependency.
                return x.Dependency.ToProjectResourceIdentifier(x.Resource.ApiVersion.GetNamespace(), folder);
            })
            .ToList();
    }

    /// <summary>
    /// Adds one FPS export result to the payload and marks its keys as already exported. It must
    /// run on every batch before the next dependency level is built.
    /// </summary>
    private void ProcessExportPayload(FpsExportPayload payload, FpsSolutionResources solutionResources, IEnumerable<ImportResourceIdentifier> resourceIndetifiers)
    {
        // Map resource folders list to dictionary to be used on solution resource mapping
        var resourceFolders = resourceIndetifiers
            .Where(x => x.Folders.EmptyIfNull().Any())
            .ToDictionary(x => x.Key, x => x.Folders!.First());

        // Validation runs on the whole batch before anything is added to the payload.
        ResourceStructureValidator.ValidateFirstPartyResources(solutionResources);

        var solutionResourcesToBeAdded = solutionResources.Resources.Where(r =>
            !_excludedResourceIdentifiers.Contains(new ResourceIdentifier(r.Kind, r.Type)));

        foreach (var fpsSolutionResource in solutionResourcesToBeAdded)
        {
            var resource = fpsSolutionResource.Map();

            payload.ResourceDefinitions.Add(resource);

            // Each exported resource gets an overwrite of type Reference under its own key. These
            // are the records that ExportResourceOverwriteAsync accepts later.
            var overwriteResourceSolution = new Overwrite
            {
                ResourceKey = resource.Key,
                ResourceName = resource.Name,
                Type = OverwriteType.Reference,
                Kind = resource.Kind,
            };

            var folderDetail = GetResourceFolderDetail(fpsSolutionResource);
            if (folderDetail is not null)
            {
                overwriteResourceSolution.FolderFullyQualifiedName = folderDetail.FullyQualifiedName;
                overwriteResourceSolution.FolderKey = folderDetail.FolderKey;
                overwriteResourceSolution.FolderPath = folderDetail.Path;
            }

            payload.Overwrites.Add(resource.Key, overwriteResourceSolution);
        }

        // File definitions are copied by key whether or not their resources were excluded.
        solutionResources.Files?.ForEach(x => payload.FileDefinitions.Add(x.Key, x.Map()));

        // All returned keys are recorded here, excluded triggers included. This is the step that
        // stops ExportDependenciesAsync from asking for these resources again.
        solutionResources.Resources.Select(x => x.Key).Where(x => !_existingResourceKeys.Contains(x)).Distinct().ToList().ForEach(r => _existingResourceKeys.Add(r));

        // Local method to fetch resource folder detail
        FolderInfo? GetResourceFolderDetail(FpsSolutionResourceOfDictionaryOfStringAndObject resource)
        {
            // An exact key match with a requested identifier wins.
            if (resourceFolders.TryGetValue(resource.Key, out var folderInfo))
            {
                return folderInfo;
            }
            else if (resource.FolderKeys.Count != 0)
            {
                return resourceFolders.Values.FirstOrDefault(x => resource.FolderKeys.Contains(x.FolderKey!.Value));
            }

            // With no match the overwrite keeps no folder fields.
            return null;
        }
    }

}
