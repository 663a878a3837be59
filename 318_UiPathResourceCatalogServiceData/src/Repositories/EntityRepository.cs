using Microsoft.EntityFrameworkCore;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework.Interfaces;

namespace UiPath.ResourceCatalogService.DataAccess.EntityFramework.Repositories;

public class EntityRepository : IEntityRepository
{
    private readonly EntitiesDbContext _context;

    public EntityRepository(EntitiesDbContext context)
    {
        _context = context;
    }

    public async Task DeleteEntityAsync(IEnumerable<long> entityIds, CancellationToken cancellationToken = default)
    {
        var ids = entityIds.ToList();
        // The links have no cascade, so they go with the entities.
        _context.EntityFolders.RemoveRange(await _context.EntityFolders.Where(x => ids.Contains(x.EntityId)).ToListAsync(cancellationToken));
        _context.EntityDependencies.RemoveRange(await _context.EntityDependencies
            .Where(x => ids.Contains(x.EntityId) || ids.Contains(x.DependsOnId)).ToListAsync(cancellationToken));
        _context.EntityTags.RemoveRange(await _context.EntityTags.Where(x => ids.Contains(x.EntityId)).ToListAsync(cancellationToken));
        _context.Entities.RemoveRange(await _context.Entities.Where(x => ids.Contains(x.Id)).ToListAsync(cancellationToken));
    }
}
