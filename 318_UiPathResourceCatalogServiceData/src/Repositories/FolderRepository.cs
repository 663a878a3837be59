using Microsoft.EntityFrameworkCore;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework.Interfaces;

namespace UiPath.ResourceCatalogService.DataAccess.EntityFramework.Repositories;

public class FolderRepository : IFolderRepository
{
    private readonly EntitiesDbContext _context;

    public FolderRepository(EntitiesDbContext context)
    {
        _context = context;
    }

    public Task<Folder> GetAsync(Guid key, Guid? tenantKey = null, CancellationToken cancellationToken = default) =>
        _context.Folders.FirstOrDefaultAsync(x => x.Key == key && (tenantKey == null || x.TenantKey == tenantKey), cancellationToken);

    /// <summary>
    /// A child's code is its parent's code, a dot and its own part, e.g. "A1" and "A1.X".
    /// </summary>
    public Task<List<Folder>> GetAllByCodeAsync(string code, Guid tenantKey, Guid accountKey, CancellationToken cancellationToken = default) =>
        _context.Folders
            .Where(x => x.TenantKey == tenantKey && x.AccountKey == accountKey && (x.Code == code || x.Code.StartsWith(code + ".")))
            .ToListAsync(cancellationToken);

    public Task<List<long>> GetAllEntityIdsFromFolderAsync(long folderId, CancellationToken cancellationToken = default) =>
        _context.EntityFolders.Where(x => x.FolderId == folderId).Select(x => x.EntityId).ToListAsync(cancellationToken);

    public async Task InsertAsync(Folder folder, CancellationToken cancellationToken = default) =>
        await _context.Folders.AddAsync(folder, cancellationToken);

    public async Task DeleteAsync(IEnumerable<long> folderIds, CancellationToken cancellationToken = default)
    {
        var ids = folderIds.ToList();
        _context.EntityFolders.RemoveRange(await _context.EntityFolders.Where(x => ids.Contains(x.FolderId)).ToListAsync(cancellationToken));
        _context.Folders.RemoveRange(await _context.Folders.Where(x => ids.Contains(x.Id)).ToListAsync(cancellationToken));
    }
}
