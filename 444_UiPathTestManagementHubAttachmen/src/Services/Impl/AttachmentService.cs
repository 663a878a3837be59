/*
 * Stores and serves attachment records and their files: it queries attachments by object, project
 * and other filters, uploads and copies files to storage, streams downloads, and deletes
 * attachments singly, per object or in bulk. Upload, copy and the single and per-object deletes
 * open a transaction unit of work and attach a transactional storage client, so the storage write
 * or delete and the database change are completed together by CompleteAsync. Project id, storage
 * location and an object-deleted flag reach the create and delete hooks through shared context
 * data, so the public methods set them before the entity is created or deleted. Creates, updates
 * and deletes publish AttachmentCreatedOrUpdated or AttachmentDeleted events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Storage.Client;
using UiPath.Storage.Client.Transactional;
using UiPath.TestManagementHub.Attachment.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Attachment.Abstractions.Events;
using UiPath.TestManagementHub.Attachment.Abstractions.RequestModels;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Attachment.Domain;
using UiPath.TestManagementHub.Attachment.Extensions;
using UiPath.TestManagementHub.Attachment.Persistence;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;
using unitofwork = UiPath.TestManagementHub.Common.UnitOfWork;
using transactions = UiPath.Scheduler.Core.Transactions;

namespace UiPath.TestManagementHub.Attachment.Services.Impl
{
    /// <summary>
    /// The class-level unit of work is switched off (first argument false), so each method that
    /// needs atomic database and storage changes opens its own unit of work through
    /// CreateTransactionUow.
    /// </summary>
    [unitofwork.UnitOfWork(false, "Disabled because DeleteAsync has outgoing ObjectExistsAsync calls inside the uow transaction and HandleStreamAsync -> AttachmentCreatedOrUpdated -> AttachmentHandler -> PostProcessingService -> ProcessAsync")]
    public class AttachmentService : BaseAttachmentService<AttachmentDbContext, AttachmentEntity, AttachmentDto>, IAttachmentService
    {
        protected override string ErrorMessageNotFound => ErrorCodes.Attachments_Attachment_Not_Found;
        /// <summary>
        /// Keys for context data shared between the public methods and the OnBefore/OnAfter hooks;
        /// a key that has not been set is read back as the type's default.
        /// </summary>
        private const string ProjectId = "projectId";
        private const string StorageLocation = "storageLocation";
        private const string IsObjectDeleted = "isObjectDeleted";

        private readonly TaskCaptureConfiguration _taskCaptureConfiguration;
        private readonly IStorageClientProvider _storageClientProvider;
        private readonly IProjectIdProvider _projectIdProvider;
        private readonly IAttachmentTagService _attachmentTagService;
        private readonly IAttachmentExpirationInfoService _attachmentExpirationInfoService;

        /// <summary>
        /// Maps each source to the object types it may attach to. For example, TaskCapture with
        /// TestExecution is rejected while FileStore with TestExecution is accepted, and a source
        /// missing from this map is always rejected by ValidateCommand.
        /// </summary>
        private static readonly IReadOnlyDictionary<AttachmentSource, HashSet<ObjectType>> _validObjectTypes = new Dictionary<AttachmentSource, HashSet<ObjectType>>
        {
            [AttachmentSource.FileStore] = new HashSet<ObjectType>(new[] { ObjectType.TestCase, ObjectType.TestExecution, ObjectType.TestExecutionItem, ObjectType.TestAttachment }),
            [AttachmentSource.TaskCapture] = new HashSet<ObjectType>(new[] { ObjectType.TestCase }),
            [AttachmentSource.ServiceProject] = new HashSet<ObjectType>(new[] { ObjectType.ServiceTestCase }),
            [AttachmentSource.TestManagementHub] = new HashSet<ObjectType>(new[] { ObjectType.Project }),
        };

        public AttachmentService(
            IDbContextProvider<AttachmentDbContext> dbContextProvider,
            IServiceUtilities<AttachmentService> serviceUtilities,
            IOptions<TaskCaptureConfiguration> taskCaptureConfiguration,
            IStorageClientProvider storageClientProvider,
            IProjectIdProvider projectIdProvider,
            IAttachmentTagService attachmentTagService,
            IAttachmentExpirationInfoService attachmentExpirationInfoService,
            IBackgroundTaskService<AttachmentBackgroundTask> backgroudTaskService
        ) : base(dbContextProvider, serviceUtilities, backgroudTaskService)
        {
            // Configuration, storage provider and project id provider are required; the tag and
            // expiration services are stored as given and are used only by
            // BulkDeleteByObjectIdsAsync and OnAfterCreate.
            _taskCaptureConfiguration = taskCaptureConfiguration?.Value ?? throw new ArgumentNullException(nameof(taskCaptureConfiguration));
            _storageClientProvider = storageClientProvider ?? throw new ArgumentNullException(nameof(storageClientProvider));
            _projectIdProvider = projectIdProvider ?? throw new ArgumentNullException(nameof(projectIdProvider));
            _attachmentTagService = attachmentTagService;
            _attachmentExpirationInfoService = attachmentExpirationInfoService;
        }

        public async Task DeleteTenantFolderAsync(Guid tenantId)
        {
            // The tenant is set on the operation context before the provider is asked for the
            // tenant storage location, so the bucket resolved is this tenant's.
            _operationContextAccessor.OperationContext.WithTenant(tenantId);

            var storageClient = _storageClientProvider.CreateClient();
            var storageLocation = _storageClientProvider.GetTenantStorageLocation();

            // The whole tenant bucket is removed, and Retry repeats the delete if it throws.
            await Retry.IfThrowsAsync(async () =>
            {
                _logger.LogInformation("Deleting the {StorageLocation}, TenantId: {TenantId}", storageLocation.ToString(), _operationContextAccessor.OperationContext.TenantKey);
                await storageClient.DeleteBucketAsync(storageLocation.Bucket, CancellationToken);
            }, _logger);
        }

        public async Task<IEnumerable<AttachmentDto>> GetAttachmentsForObjectIdAsync(Guid objectId, AttachmentSource? source, bool includeHidden = false)
        {
            return await GetAttachmentsForObjectIdsAsync(new List<Guid> { objectId }, source, includeHidden);
        }

        public async Task<int> GetAttachmentsCountForObjectIdAsync(Guid objectId, AttachmentSource? source, bool includeHidden = false)
        {
            // Uses the same filters as GetAttachmentsForObjectIdsAsync, with the count done in the
            // database instead of loading rows.
            var elements = GetQueryable()
                .Where(elem => elem.ObjectId == objectId && elem.IsActive);

            if (source.HasValue)
                elements = elements.Where(a => (int)a.Source == (int)source.Value);

            if (!includeHidden)
                elements = elements.Where(a => !a.IsHidden);

            var value = await elements.CountAsync(CancellationToken);

            return value;
        }

        public async Task<PagingModel<AttachmentDto>> GetFilteredAsync(AttachmentsRequestModel requestModel)
        {
            // Assigned inside the retried delegate, so after a retry the value from the last
            // successful run is returned.
            PagingModel<AttachmentDto> filteredAttachments = null;

            await Retry.IfThrowsAsync(async () =>
            {
                var attachments = GetQueryable();

                // Each filter is added only when its request value is present, so an empty request
                // model pages over every attachment.
                if (requestModel.ProjectId.HasValue)
                    attachments = attachments.Where(att => att.ProjectId == requestModel.ProjectId.Value);

                // A null or empty ObjectIds list means no object filter here, unlike
                // GetAttachmentsForObjectIdsAsync, where an empty list matches nothing.
                if (requestModel.ObjectIds?.Any() == true)
                    attachments = attachments.Where(att => requestModel.ObjectIds.Contains(att.ObjectId));
                
                // The stored extension is lower-cased before the comparison but the requested
                // values are not, so a stored ".PNG" matches a requested ".png", while a requested
                // ".PNG" matches nothing.
                if (requestModel.FileExtensions?.Any() == true)
                    attachments = attachments.Where(att => requestModel.FileExtensions.Contains(att.FileExtension.ToLower()));

                if (requestModel.Source.HasValue)
                    attachments = attachments.Where(att => (int)att.Source == (int)requestModel.Source.Value);

                if (requestModel.ObjectType.HasValue)
                    attachments = attachments.Where(att => (int)att.ObjectType == (int)requestModel.ObjectType.Value);

                if (requestModel.IsActive.HasValue)
                    attachments = attachments.Where(att => att.IsActive == requestModel.IsActive.Value);

                if (requestModel.IsHidden.HasValue)
                    attachments = attachments.Where(att => att.IsHidden == requestModel.IsHidden.Value);

                // Keeps rows whose file name contains the search text anywhere.
                if (!requestModel.Search.IsNullOrWhiteSpace())
                    attachments = attachments.Where(att => att.FileName.IndexOf(requestModel.Search) != -1);

                if (!requestModel.OrderBy.IsNullOrWhiteSpace())
                {
                    attachments = attachments.Sort(requestModel.OrderBy);
                }

                // Top and Skip are applied after filtering and the optional sort, and the rows are
                // mapped to DTOs.
                filteredAttachments = await PagingModel<AttachmentDto>.PagingSkipTakeAsync(_mapper, attachments, requestModel.Top, requestModel.Skip, CancellationToken);
            });

            return filteredAttachments;
        }

        public async Task<IEnumerable<AttachmentDto>> GetAttachmentsForObjectIdsAsync(IEnumerable<Guid> objectIds, AttachmentSource? source, bool includeHidden = false)
        {
            // Only active rows are returned; hidden ones are added only when includeHidden is
            // true.
            var elements = GetQueryable()
                .Where(elem => objectIds.Contains(elem.ObjectId) && elem.IsActive);

            if (source.HasValue)
                elements = elements.Where(a => (int)a.Source == (int)source.Value);

            if (!includeHidden)
                elements = elements.Where(a => !a.IsHidden);

            var value = await elements.ToListAsync(CancellationToken);

            return _mapper.Map<IEnumerable<AttachmentDto>>(value);
        }

        public async Task<PagingModel<AttachmentDto>> GetPagedAttachmentsForObjectIdsAsync(IEnumerable<Guid> objectIds, PagingSortingRequestModel pagingSortingRequest, AttachmentSource? source, bool includeHidden = false)
        {
            var elements = GetQueryable()
                .Where(elem => objectIds.Contains(elem.ObjectId) && elem.IsActive);

            if (source.HasValue)
                elements = elements.Where(a => (int)a.Source == (int)source.Value);

            if (!includeHidden)
                elements = elements.Where(a => !a.IsHidden);

            // Only Top and Skip of the request are read here.
            return await PagingModel<AttachmentDto>.PagingSkipTakeAsync(_mapper, elements, pagingSortingRequest.Top, pagingSortingRequest.Skip, CancellationToken);
        }

        public async Task<AttachmentDto> UpdateAsync(UpdateAttachment cmd)
        {
            // OnAfterUpdate publishes the change event once the entity is updated.
            var updatedEntity = await UpdateEntityAsync(cmd, cmd.Id, true);
            return MapToDto(updatedEntity);
        }

        public async Task<DownloadDto> GetDownloadStreamForIdAsync(Guid id)
        {
            var attachment = await GetByIdAsync(id);

            // Active attachments are streamed directly; inactive ones are resolved below or yield
            // null.
            if (!attachment.IsActive)
            {
                // For a TaskCapture attachment the active row with the same object and file
                // extension is taken instead; SingleOrDefaultAsync throws if more than one such
                // row is active.
                if (IsTaskCaptureAttachment(attachment))
                {
                    // Deactivated TC use case -> download last version
                    attachment = await GetQueryable()
                        .SingleOrDefaultAsync(elem =>
                                elem.ObjectId == attachment.ObjectId &&
                                elem.FileExtension == attachment.FileExtension &&
                                elem.IsActive,
                            CancellationToken);

                    // If TC deactivates the current version, but there are no other, we do not have an attachment
                    if (attachment == null)
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }

            // Storage failures are logged and turned into null, so callers get null both for a
            // missing attachment and for an unreadable file.
            try
            {
                // The client type stored on the entity is used, so the object is read through the
                // same provider type it was written with.
                var storageClient = _storageClientProvider.CreateClient(attachment.StorageClientProviderType);
                StorageLocation storageLocation = _storageClientProvider.CreateStorageLocation(attachment);

                var stream = await storageClient.GetObjectStreamAsync(storageLocation, CancellationToken);

                return new DownloadDto()
                {
                    Id = attachment.Id,
                    FileName = attachment.FileName,
                    Stream = stream,
                };
            }
            catch (Exception e)
            {
                _logger.LogError("Could not read from storage location {Location}. Reason: {Reason}", attachment.Location, e.StackTrace);
            }
            return null;
        }

        /// <param name="allowedFileTypes">If AttachmentSource is TaskCapture, this array must contain some extensions</param>
        public async Task<AttachmentDto> HandleStreamAsync(CreateAttachment cmd, string[] allowedFileTypes, Guid? objProjectId = null)
        {
            // Throws before any storage or database work when the file type or object type is not
            // allowed for the source.
            ValidateCommand(cmd, allowedFileTypes);

            bool needsUpdate = false;
            Guid? oldCorrelationId = null;
            // Only non-import TaskCapture uploads are checked for an earlier upload; any mode
            // other than "create" throws NotImplementedException for them.
            if (!cmd.CreatedFromProjectImport && cmd.IsTaskCapture())
            {
                switch (cmd.Mode)
                {
                    case "create":
                        if (await GetQueryable().AnyAsync(a => a.CorrelationId == cmd.CorrelationId && a.ObjectId == cmd.ObjectId, CancellationToken))
                        {
                            _logger.LogInformation($"Trying to overwrite already published TaskCapture attachment. User: {cmd.UserId} for TestCase {cmd.ObjectId} and correlationId {cmd.CorrelationId}.");
                            needsUpdate = true;
                        }
                        break;
                    default:
                        throw new NotImplementedException();
                }
            }

            // On a repeat upload the old correlation id is kept for the event and a new one is
            // assigned. This must happen before GetFileNameForAttachmentSource, because the
            // TaskCapture file name embeds the correlation id, so the new file gets a new name
            // instead of overwriting the published one.
            if (needsUpdate)
            {
                oldCorrelationId = cmd.CorrelationId;
                cmd.CorrelationId = Guid.NewGuid();
            }

            // A caller-supplied project id skips the lookup by object type and id.
            var projectId = objProjectId ?? await GetProjectIdAsync(cmd.ObjectType, cmd.ObjectId);

            var fileName = GetFileNameForAttachmentSource(cmd);
            IStorageClient storageClient = _storageClientProvider.CreateClient();

            using var uow = CreateTransactionUow();
            try
            {
                // Writes made through this client are tied to the unit of work and are finished
                // together with the database changes by CompleteAsync.
                TransactionalStorageClient transactionalClient = uow.AttachTransactionalStorage(storageClient, CancellationToken);
                var storageLocation = _storageClientProvider.CreateStorageLocation(cmd.AttachmentSource, cmd.ObjectType, cmd.ObjectId, fileName);

                await transactionalClient.WriteObjectAsync(storageLocation, cmd.Stream);

                // Runs after the write because a missing size is read back from the stored object.
                await HandleIfFileSizeInCommandIsZeroAsync(storageClient, storageLocation, cmd);

                // OnBeforeCreate reads these keys to fill ProjectId and Location on the entity, so
                // they must be set before CreateEntityAsync.
                SetContextData(ProjectId, projectId);
                SetContextData(StorageLocation, storageLocation);

                var entity = await CreateEntityAsync(cmd);
                // Update and OldCorrelationId tell consumers this upload replaces an earlier
                // TaskCapture upload; post-upload treatment is requested only for non-import
                // TaskCapture uploads.
                await PublishFromAsync<AttachmentCreatedOrUpdated>(entity, evt =>
                {
                    // Initialize attachment created event
                    evt.Update = needsUpdate;
                    evt.CorrelationId = cmd.CorrelationId;
                    evt.OldCorrelationId = oldCorrelationId;
                    evt.NeedsPostUploadTreatment = !cmd.IsCreatedFromProjectImport() && cmd.IsTaskCapture();
                    evt.ProjectId = projectId;
                });

                var ret = MapToDto(entity);

                // Completion is the last step; an exception before it leaves the unit of work
                // uncompleted when it is disposed.
                await uow.CompleteAsync(CancellationToken);

                return ret;
            }
            catch (OperationCanceledException) when (CancellationToken.IsCancellationRequested)
            {
                _logger.LogInformation("Upload canceled");
                return null;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error saving attachment");
                throw;
            }
        }

        public async Task<AttachmentDto> CopyAsync(CopyAttachment cmd)
        {
            var storageClient = _storageClientProvider.CreateClient();

            // Source and target locations use the same file name and differ only in source, object
            // type and object id.
            var sourceLocation = _storageClientProvider.CreateStorageLocation<ObjectType>(cmd.SourceAttachmentSource, cmd.SourceObjectType, cmd.ObjectId, cmd.FileName);
            var targetLocation = _storageClientProvider.CreateStorageLocation<ObjectType>(cmd.AttachmentSource, cmd.TargetObjectType, cmd.TargetObjectId, cmd.FileName);

            var projectId = await GetProjectIdAsync(cmd.TargetObjectType, cmd.TargetObjectId);

            // The source stream stays open until the method ends and is written to the target
            // location inside the unit of work.
            await using var stream = await storageClient.GetObjectStreamAsync(sourceLocation, CancellationToken);

            // The copy is recorded through an equivalent create command so the create hooks fill
            // the entity as for an upload; this command is not passed through ValidateCommand.
            var createCommand = new CreateAttachment()
            {
                AttachmentSource = cmd.AttachmentSource,
                ObjectId = cmd.TargetObjectId,
                ObjectType = cmd.TargetObjectType,
                FileName = cmd.FileName,
                LastUpdateTimestamp = cmd.LastUpdateTimestamp,
                FileExtension = cmd.FileExtension,
                FileSize = cmd.FileSize,
                UserId = cmd.UserId,
                Stream = stream,
                Mode = AttachmentsMode.Create,
            };

            using var uow = CreateTransactionUow();
            try
            {
                TransactionalStorageClient transactionalClient = uow.AttachTransactionalStorage(storageClient, CancellationToken);

                await transactionalClient.WriteObjectAsync(targetLocation, stream);

                SetContextData(ProjectId, projectId);
                SetContextData(StorageLocation, targetLocation);

                var entity = await CreateEntityAsync(createCommand);
                // Unlike HandleStreamAsync, this event sets only the correlation id and project
                // id.
                await PublishFromAsync<AttachmentCreatedOrUpdated>(entity, evt =>
                {
                    // Initialize attachment created event
                    evt.CorrelationId = cmd.CorrelationId;
                    evt.ProjectId = projectId;
                });

                var ret = MapToDto(entity);

                await uow.CompleteAsync(CancellationToken);

                return ret;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error saving attachment");
                throw;
            }
        }

        public async Task DeleteAsync(DeleteAttachment cmd)
        {
            // The storage delete and the row delete join one unit of work and are completed
            // together at the end.
            using var uow = CreateTransactionUow();

            var attachment = await GetByIdAsync(cmd.Id);

            await DeleteObjectFromStorageAsync(attachment, uow);

            await DeleteEntityAsync(cmd, cmd.Id, true);

            await uow.CompleteAsync(CancellationToken);
        }

        public async Task DeleteByObjectIdAsync(DeleteAttachmentByObjectId cmd)
        {
            var query = GetQueryable()
                .Where(elem => elem.ObjectId == cmd.ObjectId);

            // Loads every row for the object, including inactive and hidden ones.
            var attachments = await query.ToListAsync(CancellationToken);

            using (var uow = CreateTransactionUow())
            {
                // Storage deletes for all attachments run in parallel, each attaching its client
                // to the shared unit of work.
                await Task.WhenAll(attachments.Select(att => DeleteObjectFromStorageAsync(att, uow)));

                // Set before the entity deletes so OnAfterDelete marks each AttachmentDeleted
                // event as caused by deleting the owning object.
                SetContextData(IsObjectDeleted, true);

                foreach (var att in attachments)
                {
                    var deleteAttachmentCmd = new DeleteAttachment()
                    {
                        Id = att.Id,
                        CorrelationId = cmd.CorrelationId
                    };

                    await DeleteEntityAsync(deleteAttachmentCmd, deleteAttachmentCmd.Id, true);
                }

                await uow.CompleteAsync(CancellationToken);
            }
        }

        public async Task BulkDeleteByObjectIdsAsync(IEnumerable<Guid> objectIds)
        {
            // Returns early for an empty id list and again when no attachment matches, so the tag
            // service and cleanup are not called with nothing to do.
            if (!objectIds.Any())
            {
                return;
            }

            var attachments = await GetQueryable()
                .Where(attm => objectIds.Contains(attm.ObjectId))
                .ToArrayAsync();

            if (!attachments.Any())
            {
                return;
            }

            // Runs without a transaction unit of work: tags are removed first, then storage
            // cleanup is triggered for each location, then the attachment rows are deleted.
            await _attachmentTagService.BulkDeleteByAttachmentIdsAsync(attachments.Select(a => a.Id));

            // Locations are rebuilt from the JSON that OnBeforeCreate stored in Location.
            var locations = attachments.Select(att => StorageLocationExtensions.GetStorageLocationFromJson(att.Location));

            await TriggerStorageLocationCleanUpAsync(locations);

            await BulkDeleteAsync(attachments);
        }

        /// <summary>
        /// The flag is read from context data; where it has not been set, as in DeleteAsync, the
        /// event carries false.
        /// </summary>
        protected override Task OnAfterDelete(AttachmentEntity entity, ICommand command) => PublishFromAsync<AttachmentDeleted>(entity, SetIsObjectDeleted);

        private void SetIsObjectDeleted(AttachmentDeleted e)
        {
            e.IsObjectDeleted = GetContextDataOrDefault<bool>(IsObjectDeleted);
        }

        protected override async Task OnAfterCreate(AttachmentEntity entity, ICommand command)
        {
            // An expiration record is written only for create commands that carry an expiration
            // timestamp.
            if (command is CreateAttachment createCommand && createCommand.ExpirationTimestamp != null)
            {
                await _attachmentExpirationInfoService.CreateAsync(new AddAttachmentExpirationInfo
                {
                    AttachmentId = entity.Id,
                    CorrelationId = createCommand.CorrelationId,
                    ExpirationTimestamp = createCommand.ExpirationTimestamp.Value
                });
            }
        }

        /// <summary>
        /// Both flags are cleared so an ordinary update never asks for post-upload treatment.
        /// </summary>
        protected override Task OnAfterUpdate(AttachmentEntity entity, ICommand command) =>
            PublishFromAsync<AttachmentCreatedOrUpdated>(entity, evt =>
            {
                evt.Update = false;
                evt.NeedsPostUploadTreatment = false;
            });

        protected override Task OnBeforeCreate(AttachmentEntity entity, ICommand command)
        {
            // Both create paths shown pass a CreateAttachment; any other command type would make
            // this cast throw InvalidCastException.
            var attachCommand = (CreateAttachment)command;
            var fileName = GetFileNameForAttachmentSource(attachCommand);
            // The extension is taken from the derived file name, so a TaskCapture file gets the
            // configured ending, including its leading dot.
            var fileExtension = Path.GetExtension(fileName);

            entity.IsActive = true;
            entity.FileName = fileName;
            entity.FileExtension = fileExtension;
            entity.ProjectId = GetContextDataOrDefault<Guid>(ProjectId);
            // The location is stored as JSON; BulkDeleteByObjectIdsAsync parses it back when
            // cleaning up storage.
            entity.Location = GetContextDataOrDefault<StorageLocation>(StorageLocation)?.ToJson();
            entity.StorageClientProviderType = StorageClientProviderType.Tcsp;

            SetAttachmentTags(entity, attachCommand);

            return Task.CompletedTask;
        }

        private Task<AttachmentEntity> GetByIdAsync(Guid id) => FindEntityByIdAsync(id, true);

        private Task<Guid> GetProjectIdAsync(ObjectType objectType, Guid objectId) => _projectIdProvider.GetByObjectTypeAsync(objectType, objectId);

        private static void ValidateCommand(CreateAttachment command, string[] allowedFileTypes)
        {
            // Only TaskCapture commands are checked against allowedFileTypes, which must be
            // non-empty and contain the extension exactly; the string comparison is
            // case-sensitive, so "zip" allowed does not admit "ZIP".
            if (command.IsTaskCapture() && (allowedFileTypes == null || allowedFileTypes.Length == 0 || !allowedFileTypes.Contains(command.FileExtension)))
            {
                throw new UnsupportedFileTypeException(command.FileExtension);
            }

            // The object type must be listed for the command's source in _validObjectTypes.
            if (!_validObjectTypes.TryGetValue(command.AttachmentSource, out var supportedObjectTypes) || !supportedObjectTypes.Contains(command.ObjectType))
            {
                throw new UnsupportedAttachmentObjectTypeException($"ObjectType: {command.ObjectType} is not supported.", new KeyValuePair<string, object>("objectType", command.ObjectType));
            }
        }

        private static bool IsTaskCaptureAttachment(AttachmentEntity attachment) => attachment.Source == AttachmentSource.TaskCapture;

        /// <summary>
        /// For non-import TaskCapture commands the name is built from configuration and the
        /// correlation id; with a base name "capture", ending "zip" and correlation id G it is
        /// "capture_G.zip". Every other command keeps its own file name.
        /// </summary>
        private string GetFileNameForAttachmentSource(CreateAttachment cmd)
        {
            return !cmd.IsCreatedFromProjectImport()
                && cmd.IsTaskCapture() ? $"{_taskCaptureConfiguration.BaseFileName}_{cmd.CorrelationId}.{_taskCaptureConfiguration.FileEnding}" : cmd.FileName;
        }

        private void SetAttachmentTags(AttachmentEntity entity, CreateAttachment command)
        {
            // A null or empty tag list leaves AttachmentTags untouched; duplicate tag strings each
            // produce their own entity.
            if (command.Tags?.Any() != true)
            {
                return;
            }

            entity.AttachmentTags = command.Tags.Select(CreateTagEntity).ToList();
        }

        private async Task DeleteObjectFromStorageAsync(AttachmentEntity attachment, transactions.IUnitOfWork uow)
        {
            await Retry.IfThrowsAsync(async () =>
            {
                var storageClient = _storageClientProvider.CreateClient(attachment.StorageClientProviderType);
                var location = _storageClientProvider.CreateStorageLocation(attachment);

                // The existence check uses the plain client, and a missing object returns early so
                // the row can still be deleted; the whole check-and-delete is retried on failure.
                if (!await storageClient.ObjectExistsAsync(location))
                {
                    return;
                }

                var transactionalClient = uow.AttachTransactionalStorage(storageClient, CancellationToken);

                await transactionalClient.DeleteObjectAsync(location);
            }, _logger);
        }

        private async Task HandleIfFileSizeInCommandIsZeroAsync(IStorageClient storageClient, StorageLocation storageLocation, CreateAttachment cmd)
        {
            // A positive size is trusted; a zero or negative size is replaced by the size found in
            // storage.
            if (cmd.FileSize > 0)
            {
                return; //means there is no need to handle this, only when coming from endpoint/attachments
            }
            cmd.FileSize = await FindFileSizeFromStorageAsync(storageClient, storageLocation);
        }

        /// <summary>
        /// Each tag entity is stamped with the tenant from the current operation context.
        /// </summary>
        private AttachmentTagEntity CreateTagEntity(string tag) =>
            (new AttachmentTagEntity() { Tag = tag }).WithTenantId(_operationContextAccessor.OperationContext);
    }
}
