namespace UiPath.ResourceCatalogService.DataAccess.EntityFramework.Interfaces;

public interface IFolderRepository
{
    /// <summary>
    /// The tracked folder with this key (in the given tenant, when one is given), or null.
    /// </summary>
    Task<Folder> GetAsync(Guid key, Guid? tenantKey = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// The tracked folder with this code and all folders below it.
    /// </summary>
    Task<List<Folder>> GetAllByCodeAsync(string code, Guid tenantKey, Guid accountKey, CancellationToken cancellationToken = default);

    Task<List<long>> GetAllEntityIdsFromFolderAsync(long folderId, CancellationToken cancellationToken = default);

    Task InsertAsync(Folder folder, CancellationToken cancellationToken = default);

    /// <summary>
    /// Marks the folders and their entity links for deletion; the unit of work saves it.
    /// </summary>
    Task DeleteAsync(IEnumerable<long> folderIds, CancellationToken cancellationToken = default);
}
