/*
 * Keeps files attached to test-case log assertions, with each file stored as an object in storage
 * and described by a database row. Upload writes the stream through a storage client attached to a
 * transactional unit of work. It passes the resulting storage location to the entity-creation hook
 * through context data, and commits only after the row is created. Downloads find the row and open
 * a stream from the location saved as JSON in it. Bulk deletion schedules storage cleanup for the
 * stored locations and then deletes the rows.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Linq;
using UiPath.Scheduler.Core;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Extensions;
using UiPath.Scheduler.Core.Transactions;
using UiPath.Storage.Client.Transactional;
using UiPath.Storage.Client;
using UiPath.TestManagementHub.Attachment.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Attachment.Domain;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Attachment.Extensions;
using UiPath.TestManagementHub.Attachment.Persistence;
using UiPath.TestManagementHub.Attachment.Abstractions.Events;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;

namespace UiPath.TestManagementHub.Attachment.Services.Impl
{
    [UnitOfWork(true, null)]
    public class AssertionAttachmentService : BaseAttachmentService<AttachmentDbContext, AssertionAttachmentEntity, AssertionAttachmentDto>, IAssertionAttachmentService
    {
        /// <summary>
        /// Key that UploadAsync writes to context data and OnBeforeCreate reads back, so both must
        /// use the same key.
        /// </summary>
        private const string StorageLocation = "storageLocation";

        private readonly IStorageClientProvider _storageClientProvider;

        public AssertionAttachmentService(IDbContextProvider<AttachmentDbContext> dbContextProvider, 
            IServiceUtilities<AssertionAttachmentService> serviceUtilities,
            IStorageClientProvider storageClientProvider, 
            IBackgroundTaskService<AttachmentBackgroundTask> backgroudTaskService)
            : base(dbContextProvider, serviceUtilities, backgroudTaskService)
        {
            // Fails at construction rather than at the first upload or download when no storage
            // provider is given.
            _storageClientProvider = storageClientProvider ?? throw new ArgumentNullException(nameof(storageClientProvider));
        }

        public async Task<AssertionAttachmentDto> UploadAsync(CreateAssertionAttachment cmd, AttachmentSource source)
        {
            var storageClient = _storageClientProvider.CreateClient();

            // CompleteAsync is the last step inside the try, so after any exception or
            // cancellation the unit of work is disposed without being completed.
            using var uow = CreateTransactionUow();

            try
            {
                // The upload write goes through the returned client, not the plain storage client,
                // which is used only for the size lookup.
                var transactionalClient = uow.AttachTransactionalStorage(storageClient, CancellationToken);

                var storageLocation = _storageClientProvider.CreateStorageLocation(source, 
                    ObjectType.TestCaseLogAssertion,
                    cmd.AssertionId,
                    cmd.FileName,
                    string.Empty);

                // The object is written before the row exists, because the row needs the storage
                // location.
                await transactionalClient.WriteObjectAsync(storageLocation, cmd.Stream);

                // Runs after the write so that a missing size (zero or negative) can be read from
                // the stored object.
                await HandleIfFileSizeInCommandIsZeroAsync(storageClient, storageLocation, cmd);

                // Must come before CreateEntityAsync, since OnBeforeCreate takes the entity's
                // Location from this context entry.
                SetContextData(StorageLocation, storageLocation);

                var entity = await CreateEntityAsync(cmd);

                var ret = MapToDto(entity);

                await uow.CompleteAsync(CancellationToken);

                return ret;
            }
            catch (OperationCanceledException) when (CancellationToken.IsCancellationRequested)
            {
                _logger.LogInformation("Assertion upload canceled");
                // don't return default values. Returning null safeguards that the caller is aware of the cancellation 
                // and will not try to cast to a non-null object
                return null;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Error saving assertion attachment with id {cmd.AssertionId}");
                throw;
            }
        }

        public async Task<DownloadDto> GetDownloadStreamForAssertionIdAsync(Guid assertionId)
        {
            var assertionAttachment = await GetQueryable()
                .Where(attachment => attachment.AssertionId == assertionId)
                .FirstOrDefaultAsync(CancellationToken);

            // No matching row is reported as not found, but a storage read failure inside
            // GetObjectStreamAsync gives a null result instead.
            if (assertionAttachment == null)
            {
                throw new CustomNotFoundException(ErrorCodes.NotFound_Assertion_Attachment, new KeyValuePair<string, object>(nameof(assertionId), assertionId));
            }

            return await GetObjectStreamAsync(assertionAttachment);
        }

        public async Task<DownloadDto> DownloadByIdAsync(Guid id)
        {
            var assertionAttachment = await FindEntityByIdAsync(id, true);

            return await GetObjectStreamAsync(assertionAttachment);
        }

        public async Task<PagingModel<AssertionAttachmentDto>> GetAssertionAttachmentsByAssertionIdsAsync(IEnumerable<Guid> assertionIds, PagingSortingRequestModel request)
        {
            // A null request throws even when the id list is empty, because this check comes
            // first.
            if(request == null) { throw new ArgumentNullException(nameof(request)); }

            if (assertionIds.IsNullOrEmpty())
            {
                // An empty or null id list returns an empty first page without querying the
                // database.
                return new PagingModel<AssertionAttachmentDto>(totalItems: 0, request.Top, currentPage: 1, Enumerable.Empty<AssertionAttachmentDto>());
            }

            var query = GetQueryable().Where(elem => assertionIds.Contains(elem.AssertionId));

            if (!request.OrderBy.IsNullOrWhiteSpace())
            {
                // Sorting is applied only when OrderBy has text; otherwise the page comes in the
                // database's default order.
                query = query.Sort(request.OrderBy);
            }

            return await PagingModel<AssertionAttachmentDto>.PagingSkipTakeAsync(_mapper, query, request.Top, request.Skip, CancellationToken);
        }

        public async Task BulkDeleteByObjectIdsAsync(IEnumerable<Guid> objectIds)
        {
            // Returns before any query when the list is empty, so no cleanup task is scheduled.
            if (!objectIds.Any()) { return; }

            var attachments = await GetQueryable()
                            .Where(attm => objectIds.Contains(attm.AssertionId))
                            .ToArrayAsync();

            if (!attachments.Any()) { return; }

            // Each row's JSON location is parsed back into a StorageLocation, giving one cleanup
            // entry per attachment.
            var locations = attachments.Select(att => att.Location.GetStorageLocationFromJson());

            //scheduler task to remove object from storage 
            await TriggerStorageLocationCleanUpAsync(locations);

            // Rows are deleted only after the cleanup task has been scheduled, so a scheduling
            // failure leaves the rows in place.
            await BulkDeleteAsync(attachments); // remove from db
        }

        protected override Task OnBeforeCreate(AssertionAttachmentEntity entity, ICommand command)
        {
            // When no location was stored in context data, for example when an entity is created
            // outside UploadAsync, Location is set to null.
            entity.Location = GetContextDataOrDefault<StorageLocation>(StorageLocation)?.ToJson();
            return Task.CompletedTask;
        }

        private async Task<DownloadDto> GetObjectStreamAsync(AssertionAttachmentEntity assertionAttachmentEntity)
        {
            try
            {
                // Reads use the Platform storage client type, while UploadAsync uses the
                // provider's default client.
                var storageClient = _storageClientProvider.CreateClient(StorageClientProviderType.Platform);
                var storageLocation = assertionAttachmentEntity.Location.GetStorageLocationFromJson();

                var stream = await storageClient.GetObjectStreamAsync(storageLocation, CancellationToken);

                return new DownloadDto()
                {
                    Id = assertionAttachmentEntity.Id,
                    FileName = assertionAttachmentEntity.FileName,
                    Stream = stream
                };
            }
            catch (Exception e)
            {
                // Every read failure is logged and swallowed, so callers must handle a null
                // DownloadDto.
                _logger.LogError(e, "Could not read from storage location {Location}", assertionAttachmentEntity?.Location);
            }

            return null;
        }

        private async Task HandleIfFileSizeInCommandIsZeroAsync(IStorageClient storageClient, StorageLocation storageLocation, CreateAssertionAttachment cmd)
        {
            // A positive size from the command is trusted and storage is not queried.
            if (cmd.FileSize > 0)
            {
                return;
            }

            cmd.FileSize = await FindFileSizeFromStorageAsync(storageClient, storageLocation);
        }

        private enum ObjectType
        {
            /// <summary>
            /// The only object type, passed to CreateStorageLocation for every upload.
            /// </summary>
            TestCaseLogAssertion = 0,
        }
    }
}
