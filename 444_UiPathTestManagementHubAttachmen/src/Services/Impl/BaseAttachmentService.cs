/*
 * Shared base for attachment services that adds three helpers to the entity service: removing
 * attachment entities within a transactional unit of work, reading a stored file's size with any
 * storage failure turned into zero, and queueing a background task that deletes storage locations.
 * The queued task carries the correlation ID and tenant key of the current operation context,
 * which ties the cleanup to the operation that requested it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Storage.Client;
using UiPath.TestManagementHub.Attachment.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Attachment.BackgroundTasks;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.Attachment.Services.Impl;

public abstract class BaseAttachmentService<TContext, TEntity, TDto> : BaseEntityWithIdService<TContext, TEntity, TDto>
    where TContext : DbContext
    where TEntity : BaseGuidEntity, new()
{
    private readonly IBackgroundTaskService<AttachmentBackgroundTask> _backgroudTaskService;

    protected BaseAttachmentService(IDbContextProvider<TContext> dbContextProvider,
        IServiceUtilities serviceUtilities, IBackgroundTaskService<AttachmentBackgroundTask> backgroudTaskService) :
        base(dbContextProvider, serviceUtilities)
    {
        // Fails at construction, not at the first cleanup call, when no background task service is
        // supplied.
        _backgroudTaskService =
            backgroudTaskService ?? throw new ArgumentNullException(nameof(backgroudTaskService));
    }

    /// <summary>
    /// Bulk deletes all attachments provided.
    /// </summary>
    protected async Task BulkDeleteAsync(IList<TEntity> attachments)
    {
        using var uow = CreateTransactionUow();
        _logger.LogDebug("Bulk deleting attachments: {Ids}", attachments.Select(att => att.Id));

        var db = GetDbContext();
        db.RemoveRange(attachments);

        // Saves before completing the unit; if SaveChangesAsync throws, CompleteAsync is skipped
        // and the unit is disposed uncompleted.
        await db.SaveChangesAsync(CancellationToken);
        await uow.CompleteAsync(CancellationToken);
    }

    /// <summary>
    /// Finds file size from storage using the provided storage client and storage location.
    /// </summary>
    /// <param name="storageClient">The storage client used to interact with the storage service.</param>
    /// <param name="storageLocation">The storage location containing the path to the file.</param>
    /// <returns>
    /// The file size in bytes, or 0 if the file does not exist.
    /// </returns>
    protected async Task<long> FindFileSizeFromStorageAsync(IStorageClient storageClient, StorageLocation storageLocation)
    {
        StorageBlobProperties? blobProperties = null;
        try
        {
            blobProperties = await storageClient.GetObjectPropertiesAsync(storageLocation);
            _logger.LogInformation("File size in command was zero, updating with correct files size {FileSize}", blobProperties.Length);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "File size in command was zero, Error in updating with correct files size");
        }
        // A caught failure leaves blobProperties null and yields 0, and a missing blob or a null
        // Length also yields 0; for example, Exists=true with Length 2048 returns 2048, while
        // Exists=false returns 0.
        var fileSize = blobProperties?.Exists == true ? blobProperties.Length.GetValueOrDefault() : 0;
        return fileSize;
    }

    protected async Task TriggerStorageLocationCleanUpAsync(IEnumerable<StorageLocation?> locations)
    {
        // Enqueues a delete task with up to 5 retries and a 10-minute timeout; the locations
        // sequence is passed on as given, null entries included.
        var bgTask = _backgroudTaskService.EnqueueAsync<StorageLocationDeleteBackgroundTaskHandler>(
            new StorageLocationDeleteBackgroundTaskArgs { Locations = locations },
            new BackgroundTaskOptions
            {
                CorrelationId = _operationContextAccessor.OperationContext.CorrelationId,
                TenantId = _operationContextAccessor.OperationContext.TenantKey,
                MaxRetries = 5,
                Timeout = TimeSpan.FromMinutes(10)
            });
        await bgTask;
    }
}
