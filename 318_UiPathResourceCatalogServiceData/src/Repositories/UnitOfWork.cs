using Microsoft.EntityFrameworkCore.Storage;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework.Interfaces;

namespace UiPath.ResourceCatalogService.DataAccess.EntityFramework.Repositories;

public class UnitOfWork : IUnitOfWork
{
    private readonly EntitiesDbContext _context;
    private IDbContextTransaction _transaction;

    public UnitOfWork(EntitiesDbContext context)
    {
        _context = context;
    }

    public void Begin() => _transaction ??= _context.Database.BeginTransaction();

    public async Task CompleteAsync(CancellationToken cancellationToken = default)
    {
        await _context.SaveChangesAsync(cancellationToken);
        if (_transaction is not null)
        {
            await _transaction.CommitAsync(cancellationToken);
            await DisposeTransactionAsync();
        }
    }

    public async Task RollbackAsync(CancellationToken cancellationToken = default)
    {
        if (_transaction is not null)
        {
            await _transaction.RollbackAsync(cancellationToken);
            await DisposeTransactionAsync();
        }

        _context.ChangeTracker.Clear();
    }

    private async Task DisposeTransactionAsync()
    {
        await _transaction.DisposeAsync();
        _transaction = null;
    }
}
