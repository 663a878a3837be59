using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Clients.AutomationSolutions;
using UiPath.ResourceBuilder.Clients.ResourceCatalog;
using UiPath.ResourceBuilder.ExternalProviders;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Handlers.Overwrites;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Handlers.Resources;
using UiPath.ResourceBuilder.Helpers;
using UiPath.ResourceBuilder.Localization;
using UiPath.ResourceBuilder.Mappings;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.Solutions.Core.Abstractions;
using ResourceOverwrite = UiPath.ResourceBuilder.Handlers.Overwrites.Models.ResourceOverwrite;
using Overwrite = UiPath.ResourceBuilder.Handlers.Overwrites.Models.Overwrite;
using OverwriteType = UiPath.ResourceBuilder.Handlers.Overwrites.Models.OverwriteType;

namespace UiPath.ResourceBuilder.Services
{
    public class ResourceOverwritesService : IResourceOverwritesService
    {
        private IFileStorageProviderFactory _fileStorageProviderFactory;
        private IAutomationSolutionsClientProxy _clientProxy;
        private ISerializerProxy _serializerProxy;
        private IResourceBuilderAccessProvider _resourceBuilderAccessProvider;
        private IMetadataReader _metadataReader;
        private IImportResourceHelper _importResourceHelper;
        private readonly ProjectResourceDefinitionAddHelper _addHelper;
        /// <summary>
        /// The path is relative to the user profile storage chosen by GetFileStorageProvider, so
        /// each user has a separate file.
        /// </summary>
        private readonly string _overwritesPath = $"debug_overwrites.json";
        private IResourceCatalogClientProxy _resourceCatalogReader;
        private ILogger<ResourceOverwritesService> _logger;

        public ResourceOverwritesService(
            IFileStorageProviderFactory fileStorageProviderFactory,
            IAutomationSolutionsClientProxy clientProxy,
            ISerializerProxy serializerProxy,
            IResourceBuilderAccessProvider resourceBuilderAccessProvider,
            IMetadataReader metadataReader,
            IImportResourceHelper importResourceHelper,
            IResourceCatalogClientProxy resourceCatalogReader,
            ILogger<ResourceOverwritesService> logger)
        {
            _fileStorageProviderFactory = fileStorageProviderFactory;
            _clientProxy = clientProxy;
            _serializerProxy = serializerProxy;
            _resourceBuilderAccessProvider = resourceBuilderAccessProvider;
            _metadataReader = metadataReader;
            _importResourceHelper = importResourceHelper;
            // The comparison helper shares the serializer proxy with this service.
            _addHelper = new ProjectResourceDefinitionAddHelper(_serializerProxy);
            _resourceCatalogReader = resourceCatalogReader;
            _logger = logger;
        }

        /// <summary>
        /// Get all resource overwrites for the current user and the tenant
        /// </summary>
        /// <param name="context">The solution context containing project information</param>
        /// <param name="cancellationToken">Cancellation token for async operation</param>
        /// <returns>A list of resource overwrites</returns>
        public async Task<List<ResourceOverwrite>> GetTenantResourceOverwritesAsync(ISolutionContext context, CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("Get tenant resource overwrites for solution {solution}", context);
            var overwrites = await ReadDebugOverwritesAsync(context, cancellationToken);
            var tenantKey = await RetrieveTenantKey(cancellationToken);
            _logger.LogInformation("Get tenant resource overwrites retrieving for tenant {tenantKey}", tenantKey);
            // Only the entry whose tenant key equals the current one is used. When there is no
            // tenant key, that is the entry stored under Guid.Empty.
            var resourceOverwrites = overwrites?.Tenants?.FirstOrDefault(x => x.TenantKey == tenantKey)?.Resources;
            return resourceOverwrites ?? new List<ResourceOverwrite>();
        }
        
        /// <summary>
        /// Retrieves tenant-scoped resource overwrites for the current user and filters them by the specified overwrite type.
        /// </summary>
        /// <param name="context">The solution context containing project information.</param>
        /// <param name="type">Optional overwrite type filter. When specified, only overwrites of this type are returned. When null, all overwrites are returned regardless of type.</param>
        /// <param name="cancellationToken">Cancellation token for async operation.</param>
        /// <returns>A dictionary mapping solution resource keys to their corresponding resource overwrites, filtered by the specified type if provided.</returns>
        public async Task<Dictionary<string, ResourceOverwrite>> GetTenantResourceOverwritesDictionaryAsync(
            ISolutionContext context,
            OverwriteType? type = null,
            CancellationToken cancellationToken = default)
        {
            var overwrites = await GetTenantResourceOverwritesAsync(context, cancellationToken);

            // Filter overwrites based on Overwrite Type if applicable
            var filteredOverwrites = overwrites.Where(x => 
                !type.HasValue || x.Overwrite?.Type == type
            ).ToList();
            
            // ToDictionary throws ArgumentException if two stored overwrites share a solution
            // resource key. Keys are compared case-sensitively here.
            return filteredOverwrites.ToDictionary(x => x.SolutionResourceKey, x => x);
        }

        /// <summary>
        /// Get the debug overwrites for the current user
        /// </summary>
        /// <param name="context">The solution context containing project information</param>
        /// <param name="cancellationToken">Cancellation token for async operation</param>
        /// <returns>A dictionary of resource key to overwrites</returns>
        public async Task<Dictionary<string, ResourceOverwrite>> GetDebugOverwrites(ISolutionContext context, CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("Get debug overwrites for solution {solution}", context);
            var tenantKey = await RetrieveTenantKey(cancellationToken);
            // Without a tenant key, the service is not called and an empty, case-insensitive map
            // is returned.
            if (tenantKey == Guid.Empty)
            {
                _logger.LogWarning("Tenant key is empty. Skipping retrieval of debug overwrites for solution {solution}", context);
                return new Dictionary<string, ResourceOverwrite>(StringComparer.OrdinalIgnoreCase);
            }
            try
            {
                var result = await _clientProxy.SolutionProjectsGetDebugOverwritesAsync(context, cancellationToken);
                // Keys from the service are compared ignoring case. Duplicate keys that differ
                // only by case make ToDictionary throw.
                return result.ToDictionary(x => x.SolutionResourceKey, x => x, StringComparer.OrdinalIgnoreCase);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "An unexpected error occurred while retrieving debug overwrites for solution {solution} from Automation Solutions service.", context);
                // The error is logged and rethrown, so a service failure fails the whole merge in
                // GetResourceOverwritesAsync instead of silently dropping debug overwrites.
                throw;
            }
        }

        /// <summary>
        /// Read the debug overwrites file from the current user's profile storage
        /// </summary>
        /// <param name="context">The solution context containing project information</param>
        /// <param name="cancellationToken">Cancellation token for async operation</param>
        /// <returns>User resource overwrites object containing the overwrites data</returns>
        public async Task<UserResourceOverwrites> ReadDebugOverwritesAsync(ISolutionContext context, CancellationToken cancellationToken)
        {
            _logger.LogInformation("Read debug overwrites for solution {solution}", context);
            var storageProvider = await GetFileStorageProvider(context, cancellationToken);
            
            // A missing file is read as an empty string, which then goes through the same fallback
            // as unreadable content.
            var overwritesData = await storageProvider.FileExistsAsync(_overwritesPath, cancellationToken)
                ? await storageProvider.ReadFileToEndAsync(_overwritesPath, _logger, cancellationToken)
                : string.Empty;

            // When deserialization fails or the input is empty, the result stays null and is
            // replaced below. Callers therefore always get a non-null document.
            _serializerProxy.TryDeserialize<UserResourceOverwrites>(overwritesData, out var resourceOverwrites);
            // Documents created here start at version 1.0.0. RemoveOverwriteForResourcesAsync
            // keeps the version that was read.
            resourceOverwrites ??= new UserResourceOverwrites { DocVersion = "1.0.0" };
            return resourceOverwrites;
        }

        /// <summary>
        /// Removes overwrites for specific resources from the current user's overwrites file.
        /// </summary>
        /// <param name="context">The solution context containing project information</param>
        /// <param name="resourceKeys">Array of resource keys to remove from the overwrites file</param>
        /// <param name="cancellationToken">Cancellation token for async operation</param>
        /// <returns>A task representing the async operation</returns>
        public async Task RemoveOverwriteForResourcesAsync(ISolutionContext context, string[] resourceKeys, CancellationToken cancellationToken)
        {
            _logger.LogInformation("Remove overwrite for resources {res} for solution {solution}", string.Join(", ", resourceKeys), context);
            
            // An empty key array leaves the file untouched: nothing is read or written.
            if (resourceKeys.Length > 0)
            {
                // Keys are removed ignoring case, so "Queue1" also removes an entry stored as
                // "queue1".
                var keysToRemove = new HashSet<string>(resourceKeys, StringComparer.OrdinalIgnoreCase);
                
                var overwrites = await ReadDebugOverwritesAsync(context, cancellationToken);
                var tenantKey = await RetrieveTenantKey(cancellationToken);
                
                // When the file has no entry for this tenant, an empty list is used, and the
                // rewritten file gets an empty entry for it.
                var resources = overwrites?.Tenants?.FirstOrDefault(x => x.TenantKey == tenantKey)?.Resources ?? new List<ResourceOverwrite>();
                var updatedResources = resources.Where(x => !keysToRemove.Contains(x.SolutionResourceKey)).ToList();
                
                // Rebuild overwrites with updated resources
                var updatedOverwrites = new UserResourceOverwrites
                {
                    DocVersion = overwrites.DocVersion,
                    Tenants = new List<TenantResourceOverwrites>
                    {
                        new TenantResourceOverwrites
                        {
                            // The current tenant is written first and all other tenants follow
                            // unchanged, so other tenants' overwrites survive the rewrite.
                            Resources = updatedResources,
                            TenantKey = tenantKey
                        }
                    }
                };
                
                // Copy other tenants unchanged
                var otherTenants = overwrites.Tenants?.Where(x => x.TenantKey != tenantKey);
                if (otherTenants != null)
                {
                    updatedOverwrites.Tenants.AddRange(otherTenants);
                }
                
                await SaveOverwritesAsync(context, updatedOverwrites, cancellationToken);
            }
        }

        /// <summary>
        /// Saves the provided resource overwrites to the user's debug overwrites file in their profile storage.
        /// The file is only written if overwrites exist for the specified solution or file is already existing.
        /// </summary>
        /// <param name="context">The solution context containing project information</param>
        /// <param name="overwrites">The resource overwrites object to save, containing tenant and resource overwrite configurations</param>
        /// <param name="cancellationToken">Cancellation token for async operation</param>
        /// <returns>A task representing the async operation</returns>
        public async Task SaveOverwritesAsync(ISolutionContext context, UserResourceOverwrites overwrites, CancellationToken cancellationToken)
        {
            _logger.LogInformation("Save debug overwrites for solution {solution}", context);
            var storageProvider = await GetFileStorageProvider(context, cancellationToken);
            string? serializedOverwrites = null;
            
            // Content is produced only when at least one tenant still has resources. Otherwise
            // null is passed and the empty case is left to WriteFileWithEmptyHandlingAsync.
            // Removing the last overwrite therefore does not leave an empty document behind.
            if (overwrites != null && overwrites.Tenants.Any(t => t.Resources.Count > 0))
            {
                serializedOverwrites = _serializerProxy.Serialize(overwrites);
            }

            await storageProvider.WriteFileWithEmptyHandlingAsync(
                _overwritesPath, 
                serializedOverwrites, 
                _logger, 
                $"solution {context}",
                cancellationToken);
        }

        /// <summary>
        /// Gets the file storage provider for the current solution and user context.
        /// Attempts to retrieve a user-specific profile provider if a user key is available,
        /// otherwise falls back to the current user's profile provider.
        /// </summary>
        /// <param name="context">The solution context containing project information</param>
        /// <param name="cancellationToken">Cancellation token for async operation</param>
        /// <returns>An IFileStorageProvider instance configured for the current solution and user context</returns>
        private async Task<IFileStorageProvider> GetFileStorageProvider(ISolutionContext context, CancellationToken cancellationToken)
        {
            var userKey = await _resourceBuilderAccessProvider.GetUserKeyAsync(cancellationToken);
            IFileStorageProvider storageProvider;
            // A known user key selects that user's profile storage explicitly. Otherwise the
            // factory's current-user profile is used. Reads and writes both go through this
            // method, so they always hit the same file.
            if (userKey.HasValue)
            {
                storageProvider = await _fileStorageProviderFactory.GetUserProfileProviderAsync(
                    context,
                    userKey.Value.ToString(),
                    cancellationToken);
            }
            else
            {
                storageProvider = await _fileStorageProviderFactory.GetCurrentUserProfileProviderAsync(context, cancellationToken);
            }
            return storageProvider;
        }

        /// <summary>
        /// Manages resource overwrites for a specific solution and tenant by reading existing overwrites,
        /// merging new overwrites with existing ones, and saving the updated configuration.
        /// </summary>
        /// <param name="context">The solution context containing project information</param>
        /// <param name="resourceOverwrites">List of new resource overwrites to be applied to the solution</param>
        /// <param name="cancellationToken">Cancellation token for async operation</param>
        /// <returns>A task representing the async operation</returns>
        public async Task ManageSolutionOverwritesAsync(ISolutionContext context, List<ResourceOverwrite> resourceOverwrites, CancellationToken cancellationToken = default)
        {
            var overwrites = await ReadDebugOverwritesAsync(context, cancellationToken);

            var tenantKey = await RetrieveTenantKey(cancellationToken);
            var userKey = await _resourceBuilderAccessProvider.GetUserKeyAsync(cancellationToken);

            // Overwrites are stored per tenant; a missing tenant entry is created and attached to
            // the document so that the save below includes it.
            var tenantOverwrites = overwrites.Tenants.FirstOrDefault(x => x.TenantKey == tenantKey);
            if (tenantOverwrites == null)
            {
                tenantOverwrites = new TenantResourceOverwrites
                {
                    TenantKey = tenantKey
                };
                overwrites.Tenants.Add(tenantOverwrites);
            }

            // Resources may be null after deserialization; it is initialized so that Count and Add
            // below are safe.
            tenantOverwrites.Resources ??= new();
            
            _logger.LogInformation(
                "ManageSolutionOverwrite - read {count} overwrites for tenant {tenant} user {user} for solution {solution}",
                tenantOverwrites.Resources.Count, tenantKey, userKey, context);
            
            foreach (var newResourceOverwrite in resourceOverwrites)
            {
                // Matching is by solution resource key, compared case-sensitively.
                var existingResource = tenantOverwrites.Resources
                    .FirstOrDefault(x => x.SolutionResourceKey == newResourceOverwrite.SolutionResourceKey);
                var resourceOverwrite = existingResource?.Overwrite;

                // A new key is appended as the given object.
                if (existingResource == null)
                {
                    tenantOverwrites.Resources.Add(newResourceOverwrite);
                }
                else if (resourceOverwrite == null)
                {
                    existingResource.Overwrite = newResourceOverwrite.Overwrite;
                }
                else
                {
                    // An existing entry is updated in place: only the target fields are copied,
                    // and other fields of the stored ResourceOverwrite, such as its reprovisioning
                    // index, are kept.
                    ChangeOverwrite(newResourceOverwrite.Overwrite,resourceOverwrite);
                }
            }

            _logger.LogInformation(
                "ManageSolutionOverwrite - save {count} overwrites for tenant {tenant} user {user} for solution {solution}",
                tenantOverwrites.Resources.Count, tenantKey, userKey, context);

            // The whole document, including other tenants, is written back through the same save
            // path, so the empty-file rule applies here too.
            await SaveOverwritesAsync(context, overwrites, cancellationToken);
        }

        /// <summary>
        /// Gets validation errors for resource overwrites by checking if they exist in the RCS (Resource Catalog).
        /// </summary>
        /// <param name="solution">The solution definition containing resources</param>
        /// <param name="resourceOverwrites">Dictionary of resource keys and their overwrites</param>
        /// <param name="cancellationToken">Cancellation token for async operation</param>
        /// <returns>A dictionary mapping resource keys to their validation errors</returns>
        public async Task<Dictionary<string, OverwriteValidationError>> GetOverwritesValidationErrors(SolutionDefinition solution, IDictionary<string, Overwrite> resourceOverwrites, CancellationToken cancellationToken)
        {
            _logger.LogInformation("Validate overwrites for solution {SolutionKey}", solution.Key);
            // ToDictionary throws if the solution lists two resources with the same key.
            var resourceDictionary = solution.Resources.ToDictionary(x => x.Key);

            // Only overwrites for resources that exist in the solution and that carry a value are
            // checked. They are grouped by target folder so the resource catalog is queried once
            // per folder, and the queries run concurrently.
            var invalidOverwritesTasks = resourceOverwrites
                .Where(x => resourceDictionary.ContainsKey(x.Key) && x.Value != null)
                .Select(x => new ResourceOverwrite() { SolutionResourceKey = x.Key, Overwrite = x.Value })
                .GroupBy(x => x.Overwrite.FolderKey)
                .Select(async (resourceGroup) =>
                {
                    var folderKey = resourceGroup.Key;
                    // Every overwrite in a group shares the folder key, so the qualified folder
                    // name is taken from the first entry of the group.
                    var folderFullyQualifiedName = resourceGroup.First().Overwrite.FolderFullyQualifiedName;
                    var resourcesKeys = resourceGroup
                        .Select(x => x.Overwrite.ResourceKey)
                        .ToHashSet();
                    // Kinds come from the solution's own resource definitions, not from the
                    // overwrite, so the catalog lookup filters by the kind the solution expects.
                    var kinds = resourceGroup
                        .Select(x => resourceDictionary[x.SolutionResourceKey].Kind)
                        .ToHashSet();

                    var missingResources = await _resourceCatalogReader.GetMissingResourcesKeysAsync(resourcesKeys,
                        new List<string>(kinds.Distinct()).ToArray(),
                        folderKey,
                        folderFullyQualifiedName,
                        cancellationToken);

                    // Only overwrites whose target key the catalog reports as missing produce an
                    // error. Every missing entry in the group gets the same catalog error, or the
                    // default error when the catalog returns none.
                    return resourceGroup.Where(x => missingResources.MissingResourceKeys.Contains(x.Overwrite.ResourceKey))
                        .Select(x => ResourceValidation(x, missingResources.Error));
                });
            // The results of all folder groups are flattened into one map keyed by solution
            // resource key. Each key appears at most once because the input dictionary's keys are
            // unique.
            var invalidOverwrites = (await Task.WhenAll(invalidOverwritesTasks))
                .SelectMany(x => x)
                .ToDictionary(x => x.SolutionResourceKey, x => x.Error);

            return invalidOverwrites;
        }

        /// <summary>
        /// Retrieves effective resource overwrites for a given solution context by merging
        /// debug overwrites with user-specific overwrites from debug_overwrites.json,
        /// allowing debug values to override user install values when configured.
        /// </summary>
        /// <param name="solution">The solution context for which to retrieve overwrites</param>
        /// <param name="cancellationToken">Cancellation token for async operation</param>
        /// <returns>A dictionary mapping solution resource keys to their effective overwrites</returns>
        public async Task<Dictionary<string, Overwrite>> GetResourceOverwritesAsync(ISolutionContext solution, CancellationToken cancellationToken = default)
        {
            var userResourceOverwrites = await GetTenantResourceOverwritesDictionaryAsync(solution, cancellationToken: cancellationToken);
            var debugOverwrites = await GetDebugOverwrites(solution, cancellationToken);

            // The service's debug overwrites are merged into the profile-file overwrites. A key
            // that exists only on the service side is added as is; a key on both sides follows the
            // install-type and reprovisioning-index rule below.
            foreach (var debugOverwrite in debugOverwrites)
            {
                // This lookup uses the profile dictionary's default case-sensitive comparer, so a
                // service key that differs from a file key only by case is added as a separate
                // entry.
                if (!userResourceOverwrites.TryGetValue(debugOverwrite.Key, out var userOverwrite))
                {
                    userResourceOverwrites.Add(debugOverwrite.Key, debugOverwrite.Value);
                }
                else if ((userOverwrite.Overwrite?.Type ?? OverwriteType.Install) == OverwriteType.Install && ShouldApplyDebugOverwrite(debugOverwrite.Value, userOverwrite))
                {
                    userResourceOverwrites[debugOverwrite.Key] = debugOverwrite.Value;
                }
            }

            // Entries without an Overwrite payload are dropped here, so callers never receive null
            // values in the result.
            return userResourceOverwrites
                .Where(x => x.Value.Overwrite != null)
                .ToDictionary(x => x.Key, x => x.Value.Overwrite);
        }

        /// <summary>
        /// Gets the resource overwrite data for a specific resource in a solution.
        /// Combines the resource definition with its overwrite configuration and checks if the overwrite
        /// configuration matches the resource definition.
        /// </summary>
        /// <param name="solution">The solution context containing the project information</param>
        /// <param name="resource">The resource definition to get overwrite data for</param>
        /// <param name="cancellationToken">Cancellation token for async operation</param>
        /// <returns>
        /// A ResourceOverwriteData object containing the resource overwrite information including
        /// validation errors and configuration matching status, or null if no overwrite exists for the resource.
        /// </returns>
        public async Task<ResourceOverwriteData> GetResourceOverwriteData(ISolutionContext solution, ResourceDefinition resource, CancellationToken cancellationToken)
        {
            _logger.LogInformation("Get resource overwrite data for resource {ResourceKey}.", resource.Key);

            // The full merged set is built here even though only one resource is needed, so the
            // same precedence rules apply as in GetResourceOverwritesAsync.
            var resourceOverwrites = await GetResourceOverwritesAsync(solution, cancellationToken);

            // A resource without an effective overwrite after the merge returns null rather than
            // an empty data object.
            if (!resourceOverwrites.TryGetValue(resource.Key, out var resourceOverwrite))
            {
                _logger.LogInformation("No overwrite found for resource {ResourceKey}.", resource.Key);
                return null;
            }

            return await GetOverwriteData(solution, resource, resourceOverwrite, cancellationToken);
        }
        
        /// <summary>
        /// Retrieves resource overwrite data for a given resource within a solution context, validates the overwrite,
        /// and determines the supported debug provisioning actions.
        /// </summary>
        /// <param name="solution">The solution context containing solution identification and metadata for the execution context.</param>
        /// <param name="resource">The resource definition whose overwrite data should be retrieved and validated.</param>
        /// <param name="resourceOverwrite">The overwrite configuration to apply to the resource.</param>
        /// <param name="cancellationToken">A cancellation token that propagates notification that operations should be canceled.</param>
        /// <returns>A <see cref="ResourceOverwriteData"/> object containing the resource, overwrite configuration, validation results, and supported debug provisioning actions.</returns>
        public async Task<ResourceOverwriteData> GetOverwriteData(ISolutionContext solution, ResourceDefinition resource, Overwrite resourceOverwrite, CancellationToken cancellationToken)
        {
            var solutionDefinition = await solution.LoadAsync(cancellationToken);
            _logger.LogInformation("Get overwrite data for resource {ResourceKey} from solution {SolutionKey}", resource.Key, solutionDefinition.Key);
            var resourceOverwriteDto = Mapper.MapToResourceOverwritesDto(resource);
            resourceOverwriteDto.Overwrite = resourceOverwrite;

            // Validation runs on a single-entry map, so only this resource's target is looked up
            // in the catalog.
            var validationErrors = await GetOverwritesValidationErrors(
                solutionDefinition,
                new Dictionary<string, Overwrite>{ { resource.Key, resourceOverwrite } },
                cancellationToken);
            ResourceOverwritesDto.SetValidationError(validationErrors, resource, resourceOverwriteDto);

            // Metadata is loaded for every solution resource, not only this one, because the
            // debug-provisioning filter below needs the whole set.
            var resourceIdentifiers = solutionDefinition.Resources.Select(x => x.ToResourceIdentifier(false, false));
            var metadataDict = await _metadataReader.GetResourcesMetadataAsync(resourceIdentifiers, cancellationToken);

            // If no metadata exists for the resource, currentMetadata stays null and is passed on
            // as such.
            metadataDict.TryGetValue(resource.ToResourceIdentifier(false, false), out var currentMetadata);

            var resourcesWithHiddenUnsupportedIdsAndSystemResources = solutionDefinition.Resources
                .FilterHiddenUnsupportingDebugProvisioningKeys(metadataDict);
            resourceOverwriteDto.SupportsDebugProvisioning = resource.SupportsDebugProvisioning(solutionDefinition, currentMetadata, resourcesWithHiddenUnsupportedIdsAndSystemResources);

            // The target is exported so its spec can be compared with the solution's definition of
            // the resource.
            var overwriteResource = await _importResourceHelper.ExportResourceOverwriteAsync(resource, resourceOverwrite, cancellationToken);
            bool resourcesMatch = ResourceHasSameSpecAsOverwrite(resource, overwriteResource);
            return new ResourceOverwriteData
            {
                ResourceOverwrite = resourceOverwriteDto,
                MatchingOverwriteConfiguration = resourcesMatch
            };
        }

        /// <summary>
        /// Retrieves the tenant key for the current user asynchronously.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token for async operation</param>
        /// <returns>The tenant key as a GUID, or Guid.Empty if none is retrieved.</returns>
        private async Task<Guid> RetrieveTenantKey(CancellationToken cancellationToken)
        {
            var tenantKey = await _resourceBuilderAccessProvider.GetTenantKeyAsync(cancellationToken);
            // A missing tenant key becomes Guid.Empty, and file reads and writes then use that key
            // as an ordinary tenant key.
            return tenantKey.GetValueOrDefault();
        }

        /// <summary>
        /// Updates the properties of an existing resource overwrite model with values from a new resource overwrite model.
        /// This method copies the resource-related properties from the new overwrite to the existing overwrite.
        /// </summary>
        /// <param name="newOverwrite">The new resource overwrite model containing the updated property values</param>
        /// <param name="resourceOverwrite">The existing resource overwrite model to be updated</param>
        private static void ChangeOverwrite(Overwrite newOverwrite, Overwrite resourceOverwrite)
        {
            // All target fields, including Type and Kind, are replaced, so a later merge treats
            // the entry by its new type.
            resourceOverwrite.ResourceKey = newOverwrite.ResourceKey;
            resourceOverwrite.ResourceName = newOverwrite.ResourceName;
            resourceOverwrite.FolderKey = newOverwrite.FolderKey;
            resourceOverwrite.FolderFullyQualifiedName = newOverwrite.FolderFullyQualifiedName;
            resourceOverwrite.FolderPath = newOverwrite.FolderPath;
            resourceOverwrite.Type = newOverwrite.Type;
            resourceOverwrite.Kind = newOverwrite.Kind;
        }

        /// <summary>
        /// Compares a solution resource definition with its overwrite configuration to determine
        /// if they have the same spec, excluding any specified properties.
        /// </summary>
        /// <param name="solutionResource">The original solution resource definition</param>
        /// <param name="overwriteResource">The resource definition with overwrite configuration</param>
        /// <returns>True if both resources have the same spec (excluding excluded properties), false otherwise</returns>
        private bool ResourceHasSameSpecAsOverwrite(ResourceDefinition solutionResource, EnhancedResourceDefinition overwriteResource)
        {
            // When the target cannot be exported, the result is treated as matching, so no
            // configuration mismatch is reported for it.
            if (overwriteResource == null)
            {
                _logger.LogInformation("Resource overwrite for solution resource {SolutionResource} is null. Could not compare specs.", solutionResource.Key);
                return true;
            }
            
            _logger.LogInformation(
                "Checking that overwrite with key {OverwriteResourceKey} for solution resource {ResourceKey} has the same configuration as the defined resource",
                overwriteResource.Key, solutionResource.Key);

            // Properties that the exported resource lists as excluded are ignored in the
            // comparison, so differences that apply only to the target do not count as a mismatch.
            if (_addHelper.CompareResourceSpecs(solutionResource, overwriteResource, overwriteResource.GetExcludedProperties()))
            {
                _logger.LogInformation(
                    "Overwrite with key {OverwriteResourceKey} for solution resource {ResourceKey} has same configuration as the defined resource",
                    overwriteResource.Key, solutionResource.Key);

                return true;
            }

            _logger.LogInformation(
                "Overwrite with key {OverwriteResourceKey} for solution resource {ResourceKey} does not have same configuration as the defined resource",
                overwriteResource.Key, solutionResource.Key);

            return false;
        }
        
        /// <summary>
        /// Resolves a validation error for a resource overwrite by creating a missing overwrite entry.
        /// If no specific error is provided, a default "not found in RCS" error is generated.
        /// </summary>
        private static MissingOverwrite ResourceValidation(ResourceOverwrite resourceOverwrite, OverwriteValidationError error)
        {
            var solutionResourceKey = resourceOverwrite.SolutionResourceKey;
            // When the catalog gives no specific error, a critical "not found in RCS" message is
            // built with the target's resource name.
            error ??= new OverwriteValidationError()
            {
                Message = LocalizableMessage.CreateString(nameof(Resource.ResourceNotFoundInRCS),
                    resourceOverwrite.Overwrite.ResourceName),
                Severity = ValidationSeverity.Critical
            };
            return new MissingOverwrite(solutionResourceKey,error);
        }
        
        /// <summary>
        /// Determines whether a debug overwrite (from the Automation Solutions service) should override
        /// an existing user overwrite (from debug_overwrites.json).
        /// </summary>
        /// <param name="debugOverwrite">The debug overwrite to potentially apply</param>
        /// <param name="userOverwrite">The existing user overwrite</param>
        /// <returns>True if the debug overwrite should take precedence</returns>
        private static bool ShouldApplyDebugOverwrite(ResourceOverwrite debugOverwrite, ResourceOverwrite userOverwrite)
        {
            // Ties go to the debug overwrite: with user index 2 and debug index 2, the debug entry
            // wins; with user index 3 and debug index 2, the user entry stays.
            return userOverwrite.ReprovisioningIndex <= debugOverwrite.ReprovisioningIndex;
        }
    }
}
