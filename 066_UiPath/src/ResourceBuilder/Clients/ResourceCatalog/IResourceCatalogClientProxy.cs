using UiPath.ResourceBuilder.Clients.ResourceCatalog.Models;
using UiPath.ResourceBuilder.Models;

namespace UiPath.ResourceBuilder.Clients.ResourceCatalog;

/// <summary>
/// Proxy interface for ResourceCatalogClient operations.
/// Provides business-logic-friendly methods that handle pagination, aggregation, and error handling.
/// </summary>
public interface IResourceCatalogClientProxy
{
    /// <summary>
    /// Searches for resources using cursor pagination with convenient parameter types.
    /// </summary>
    /// <param name="request">The cursor search request with filters and pagination options.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>Paginated result containing folder entities with next and previous page cursors.</returns>
    Task<FolderEntityModelCursorPaginationResultDto> SearchResourcesWithCursorAsync(
        ResourceCatalogCursorSearchRequest request,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Retrieves entities by their unique keys (GUIDs).
    /// </summary>
    /// <param name="resourceKeys">Collection of resource keys (GUIDs).</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>Collection of entity models.</returns>
    Task<IEnumerable<EntityModel>> GetEntitiesByKeysAsync(
        IEnumerable<Guid> resourceKeys,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Searches for a single resource by name, folder path and solution resource kind.
    /// </summary>
    /// <param name="resourceName">Resource name.</param>
    /// <param name="folderPath">Fully qualified name of the resource.</param>
    /// <param name="kind">Solution resource kind identifier.</param>    
    /// <param name="cancellationToken">Cancellation token.</param>
    Task<EntityModel?> SearchEntityByNameAsync(
        string resourceName,
        string folderPath,
        string kind,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets the folder information(Key and Fully Qualified Name) for the specified resource keys.
    /// </summary>
    /// <param name="resourceKeys">Resource keys (GUIDs).</param>
    /// <param name="kinds">Array of resource kinds to filter by.</param>
    /// <param name="folderKey">Folder scope for the search.</param>
    /// <param name="folderFQN">Folder path for the search.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    Task<MissingRcsResources> GetMissingResourcesKeysAsync(
        HashSet<string> resourceKeys,
        string[] kinds,
        Guid? folderKey,
        string? folderFQN,
        CancellationToken cancellationToken);

    /// <summary>
    /// Maps entity keys to their corresponding folder information derived from the RCS service.
    /// Returns a dictionary where each key is the original dictionary key (entity key)
    /// and the value is the corresponding FolderInfo containing the folder name and path.
    /// </summary>
    /// <param name="entityFolderDictionary">Dictionary containing key and folder key mappings.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    public Task<Dictionary<string, FolderInfo>> MapEntityFolderInfoAsync(
        Dictionary<string, Guid> entityFolderDictionary,
        CancellationToken cancellationToken);
}
