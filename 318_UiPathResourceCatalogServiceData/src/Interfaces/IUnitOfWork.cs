namespace UiPath.ResourceCatalogService.DataAccess.EntityFramework.Interfaces;

public interface IUnitOfWork
{
    /// <summary>
    /// Starts a transaction unless this unit of work holds one already.
    /// </summary>
    void Begin();

    /// <summary>
    /// Saves the tracked changes and commits the transaction.
    /// </summary>
    Task CompleteAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Rolls the transaction back and forgets the tracked changes.
    /// </summary>
    Task RollbackAsync(CancellationToken cancellationToken = default);
}
