namespace UiPath.TestManagementHub.Attachment.Extensions;

using UiPath.Scheduler.Core.Transactions;
using UiPath.Storage.Client;
using UiPath.Storage.Client.Transactional;
using UiPath.TestManagementHub.Common.UnitOfWork;

/// <summary>
/// Provides extension methods for <see cref="IUnitOfWork"/>.
/// </summary>
public static class UnitOfWorkExtensions
{
    /// <summary>
    /// Attaches a transactional storage to the unit of work.
    /// </summary>
    /// <returns>The attached transactional storage client.</returns>
    public static TransactionalStorageClient AttachTransactionalStorage(this IUnitOfWork unitOfWork, IStorageClient client, CancellationToken ct = default)
    {
        // Only an owner implementing IAppUnitOfWork can run completion and disposal hooks, so any
        // other unit of work is rejected.
        var unitOfWorkOwner = unitOfWork.GetTransactionOwner();
        if (unitOfWorkOwner is not IAppUnitOfWork appUnitOfWork)
            throw new ArgumentException($"{unitOfWork.GetType().FullName} does not support accessing attaching a transactional storage");
        
        var transactional = client.CreateTransactional(ct);

        // Storage writes are committed only after the unit of work completes, tying them to the
        // database transaction; the transactional client is disposed together with the unit of
        // work.
        appUnitOfWork.AddOnCompletedAsyncHandler(() => transactional.CommitAsync());
        appUnitOfWork.Disposed += (_, _) => transactional.Dispose();

        return transactional;
    }
}
