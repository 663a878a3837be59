/*
 * Wraps the Resource Catalog service client for resource lookups. It covers cursor search of
 * folder entities, fetching entities by keys, name search within a folder, finding which expected
 * keys are absent from a folder, and mapping entities to a chosen folder. Each public method
 * reaches the client factory first and, when no client is available, treats that as having no data
 * instead of failing. Account and tenant keys are read from the access provider on every call.
 * Service exceptions are logged and rethrown, except in the missing-key scan, which turns them
 * into a validation error.
 */
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Clients.ResourceCatalog.Models;
using UiPath.ResourceBuilder.Handlers.Overwrites;
using UiPath.ResourceBuilder.Localization;
using UiPath.ResourceBuilder.Mappings;
using UiPath.ResourceBuilder.Models;
using CollectionExtensions = UiPath.Solutions.Core.Extensions.CollectionExtensions;

namespace UiPath.ResourceBuilder.Clients.ResourceCatalog;

public class ResourceCatalogClientProxy : IResourceCatalogClientProxy
{
    private readonly Services.IResourceBuilderAccessProvider _resourceBuilderAccessProvider;
    private readonly IResourceCatalogClientFactory _httpClientFactory;
    private readonly ILogger<ResourceCatalogClientProxy> _logger;

    /// <summary>
    /// Page size for the offset scan in GetMissingResourcesKeysAsync; it is also the step added to
    /// Skip for each page.
    /// </summary>
    private const int RcsDefaultPageSize = 100;

    public ResourceCatalogClientProxy(Services.IResourceBuilderAccessProvider resourceBuilderAccessProvider,
        IResourceCatalogClientFactory httpClientFactory, ILogger<ResourceCatalogClientProxy> logger)
    {
        _resourceBuilderAccessProvider = resourceBuilderAccessProvider;
        _httpClientFactory = httpClientFactory;
        _logger = logger;
    }

    /// <summary>
    /// Returns null when no client is available; otherwise the service page is converted with Map.
    /// </summary>
    public async Task<FolderEntityModelCursorPaginationResultDto?> SearchResourcesWithCursorAsync(
        ResourceCatalogCursorSearchRequest request, CancellationToken cancellationToken = default)
    {
        var rcsClient = await _httpClientFactory.GetClientAsync(cancellationToken);
        if (rcsClient is null)
        {
            _logger.LogInformation("No Resource Catalog Service URL retrieved.");
            // Assume not available and continue...
            return null;
        }

        try
        {
            // The search is limited to the request's single entity type and, in every case, to
            // personal, solution and standard folders.
            IEnumerable<string> entityTypes = [request.EntityType];
            var entitySubtypes = request.EntitySubtypes;
            IEnumerable<FolderType> folderTypes = [
                FolderType.Personal,
                FolderType.Solution,
                FolderType.Standard];

            return (await rcsClient.Entities_SearchFolderEntitiesAsync(
                    x_UiPath_Internal_AccountId: await GetAccountKey(cancellationToken),
                    name: request.SearchTerm,
                    pageCursor: request.PageCursor,
                    pageSize: request.PageSize,
                    entityTypes: entityTypes,
                    entitySubTypes: entitySubtypes,
                    folderTypes: folderTypes,
                    x_UiPath_Internal_TenantId: await GetTenantKey(cancellationToken),
                    cancellationToken: cancellationToken))
                .Map();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "An unexpected error occurred while retrieving folder entities from Resource Catalog.");
            throw;
        }
    }

    /// <summary>
    /// The keys are passed straight through. With no client it returns an empty array rather than
    /// null.
    /// </summary>
    public async Task<IEnumerable<EntityModel>> GetEntitiesByKeysAsync(IEnumerable<Guid> resourceKeys, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Getting entities by keys: {Keys}", string.Join(", ", resourceKeys));
        var rcsClient = await _httpClientFactory.GetClientAsync(cancellationToken);
        if (rcsClient is null)
        {
            _logger.LogInformation("No Resource Catalog Service URL retrieved.");
            // Assume not available and continue...
            return Array.Empty<EntityModel>();
        }

        try
        {
            return await rcsClient.Entities_GetEntitiesByKeysAsync(
                x_UiPath_Internal_AccountId: await GetAccountKey(cancellationToken),
                x_UiPath_Internal_TenantId: await GetTenantKey(cancellationToken),
                body: resourceKeys,
                cancellationToken: cancellationToken);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "An unexpected error occurred while retrieving entities by keys from Resource Catalog.");
            throw;
        }
    }

    public async Task<EntityModel?> SearchEntityByNameAsync(
        string resourceName,
        string? folderPath,
        string kind,
        CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Searching by name entity of type {Kind}.", kind);
        var rcsClient = await _httpClientFactory.GetClientAsync(cancellationToken);
        if (rcsClient is null)
        {
            _logger.LogInformation("No Resource Catalog Service URL retrieved.");
            // Assume not available and continue...
            return null;
        }

        // This check runs only after a client is obtained, so with no service an empty name also
        // yields null, from the earlier branch.
        if (string.IsNullOrEmpty(resourceName))
        {
            _logger.LogInformation("Resource name is null or empty.");
            return null;
        }

        try
        {
            var entityResults = await rcsClient.Entities_SearchAsync(
                x_UiPath_Internal_AccountId: await GetAccountKey(cancellationToken),
                name: resourceName,
                skip: null,
                take: null,
                entityTypes: null,
                entitySubType: null,
                x_UiPath_Internal_TenantId: await GetTenantKey(cancellationToken),
                x_UIPATH_FolderPath: folderPath,
                cancellationToken: cancellationToken);

            if (entityResults.Count == 0)
            {
                return null;
            }

            // Picks the first entity whose type equals kind (ignoring case) and that has at least
            // one folder. With no folder path, one of its folders must be personal with a display
            // name ending in "'s workspace". Otherwise some folder's Path or FullyQualifiedName
            // must equal folderPath exactly, case-sensitive.
            return entityResults.Value.FirstOrDefault(x => string.Equals(
                x.EntityType, kind, StringComparison.OrdinalIgnoreCase) && x.Folders is { Count: > 0 } && (folderPath == null
                ? x.Folders.Any(f => f is { Type: FolderType.Personal, DisplayName: not null } && f.DisplayName.EndsWith("'s workspace", StringComparison.OrdinalIgnoreCase))
                : x.Folders.Any(f => f.Path == folderPath || f.FullyQualifiedName == folderPath)));
        }
        catch (Exception ex)
        {
            _logger.LogError(ex,
                "An unexpected error occurred while retrieving entities by name and folder path from Resource Catalog.");
            throw;
        }
    }

    /// <summary>
    /// Removes from resourceKeys, in place, each key the catalog lists for the given kinds in the
    /// folder. It pages 100 at a time until the number of entities seen reaches the reported total,
    /// and what remains is returned as missing. The caller's set is mutated and is the same
    /// instance returned, except when it empties, in which case a new empty set is returned.
    /// </summary>
    public async Task<MissingRcsResources> GetMissingResourcesKeysAsync(HashSet<string> resourceKeys, string[] kinds, Guid? folderKey, string? folderFQN, CancellationToken cancellationToken)
    {
        var visitedResourcesCount = 0;
        var currentPage = 0;
        var searchRequest = new ResourceCatalogSearchRequest
        {
            EntityTypes = kinds,
            Skip = 0,
            Take = RcsDefaultPageSize,
            FolderKey = folderKey?.ToString(),
        };

        PageInfoDto<Guid?> searchResult;
        do
        {
            // This check runs before each page, so the scan stops as soon as every key has been
            // found, even if pages remain.
            if (resourceKeys.Count == 0)
            {
                return new MissingRcsResources(
                    MissingResourceKeys: []);
            }

            try
            {
                searchResult = await SearchResourcesAsync(searchRequest, cancellationToken);

                var rcsResourceKeys = searchResult.Values;
                visitedResourcesCount += searchResult.Values?.Count ?? 0;
                // Keys match only as text in the default lowercase hyphenated Guid format, using
                // ordinal equality. Caller keys in another case or format are therefore never
                // removed.
                resourceKeys.RemoveWhere(x => rcsResourceKeys.Select(a => a.ToString()).Contains(x));

                currentPage++;
                // Example: with a total of 250, Skip goes 0, 100, 200 and visited goes 100, 200,
                // 250, so the loop stops after three calls.
                searchRequest.Skip = currentPage * RcsDefaultPageSize;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "RCS Entities_Get failed for folder {folderKey}", folderKey);

                OverwriteValidationError? error;
                // A folder-not-found message for this folder key becomes a critical error naming
                // folderFQN. Any other failure becomes a warning that the resource status is
                // unknown.
                if (ex.Message.Contains($"Folder {folderKey} not found in organization"))
                {
                    error = new OverwriteValidationError
                    {
                        Message = LocalizableMessage.CreateString("FolderNotFoundInRCS", folderFQN),
                        Severity = ValidationSeverity.Critical
                    };
                }
                else
                {
                    error = new OverwriteValidationError
                    {
                        Message = Resource.ResourceUnknownStatusReported,
                        Severity = ValidationSeverity.Warning
                    };
                }

                // Returns the keys not yet removed, so keys that later pages would have matched
                // are also reported missing.
                return new MissingRcsResources(resourceKeys, error);
            }
        } while (visitedResourcesCount < searchResult.Count);

        return new MissingRcsResources(resourceKeys);
    }

    /// <summary>
    /// Maps each returned entity key to the one folder, among that entity's folders, whose key
    /// equals the folder key given for it in entityFolderDictionary. If none matches, the value is
    /// null. Entities without a key are skipped, and a repeated entity key in the response makes
    /// ToDictionary throw.
    /// </summary>
    public async Task<Dictionary<string, FolderInfo>> MapEntityFolderInfoAsync(Dictionary<string, Guid> entityFolderDictionary, CancellationToken cancellationToken)
    {
        var entities = await GetEntityFolderDetailsAsync(entityFolderDictionary.Keys, cancellationToken);

        return entities.Where(x => x.EntityKey.HasValue).ToDictionary(
            x => x.EntityKey!.Value.ToString(),
            entity =>
                CollectionExtensions.EmptyIfNull(entity.Folders)
                    .Where(f => f.Key == entityFolderDictionary[entity.EntityKey!.Value.ToString()])
                    .Select(x => new FolderInfo(x.FullyQualifiedName!, x.Key)
                    {
                        Path = x.Path,
                    })
                    .FirstOrDefault()
        ) ?? new Dictionary<string, FolderInfo>();
    }

    private async Task<IReadOnlyList<EntityModel>> GetEntityFolderDetailsAsync(IEnumerable<string> entityKeys, CancellationToken cancellationToken)
    {
        var rcsClient = await _httpClientFactory.GetClientAsync(cancellationToken);
        if (rcsClient is null)
        {
            _logger.LogInformation("No Resource Catalog Service URL retrieved.");
            // Assume not available and continue...
            return [];
        }

        try
        {
            // Keys are parsed when the body is enumerated inside this try block. A key that is not
            // a Guid throws FormatException, which is logged and rethrown.
            var resources = await rcsClient.Entities_GetEntitiesByKeysAsync(
                x_UiPath_Internal_AccountId: await GetAccountKey(cancellationToken),
                x_UiPath_Internal_TenantId: await GetTenantKey(cancellationToken),
                body: entityKeys.Select(Guid.Parse),
                cancellationToken: cancellationToken);
            // A null response from the client is treated as no entities.
            return resources ?? [];
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "An unexpected error occurred while retrieving resources from Resource Catalog.");
            throw;
        }
    }

    /// <summary>
    /// A missing account key yields the text of the default value rather than null; GetTenantKey
    /// below does the same for the tenant key.
    /// </summary>
    private async Task<string?> GetAccountKey(CancellationToken cancellationToken)
        => (await _resourceBuilderAccessProvider.GetAccountKeyAsync(cancellationToken)).GetValueOrDefault().ToString();

    private async Task<string?> GetTenantKey(CancellationToken cancellationToken)
        => (await _resourceBuilderAccessProvider.GetTenantKeyAsync(cancellationToken)).GetValueOrDefault().ToString();

    /// <summary>
    /// Offset-paged key search used by the missing-key scan. With no client it returns a count of 0
    /// and no values, which ends that scan.
    /// </summary>
    private async Task<PageInfoDto<Guid?>> SearchResourcesAsync(ResourceCatalogSearchRequest request,
        CancellationToken cancellationToken)
    {
        var rcsClient = await _httpClientFactory.GetClientAsync(cancellationToken);
        if (rcsClient is null)
        {
            _logger.LogInformation("No Resource Catalog Service URL retrieved.");
            // Assume not available and continue...
            return new PageInfoDto<Guid?>();
        }

        try
        {
            var entities = await rcsClient.Entities_GetAsync(
                x_UiPath_Internal_AccountId: await GetAccountKey(cancellationToken),
                skip: request.Skip,
                take: request.Take,
                entityTypes: request.EntityTypes,
                x_UiPath_Internal_TenantId: await GetTenantKey(cancellationToken),
                x_UIPATH_FolderKey: request.FolderKey,
                cancellationToken: cancellationToken);

            return new PageInfoDto<Guid?>
            {
                Count = (int)entities.Count.GetValueOrDefault(),
                Values = entities.Value?.Select(x => x.EntityKey).ToList() ?? [],
            };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex,
                "An unexpected error occurred while retrieving resources from Resource Catalog.");
            throw;
        }
    }

    /// <summary>
    /// Offset paging parameters for SearchResourcesAsync. FolderKey is the folder Guid as text, or
    /// null when no folder key is given.
    /// </summary>
    private class ResourceCatalogSearchRequest
    {
        public string? FolderKey { get; set; }

        public required string[] EntityTypes { get; set; }
        public int? Skip { get; set; }
        public int? Take { get; set; }
    }
}
