using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Attachment.Extensions;
using UiPath.TestManagementHub.Attachment.Services;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Domain;
using UiPath.TestManagementHub.ProjectMigration.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.ProjectMigration.Services;

/// <summary>
/// The files of a migration job (uploaded and exported packages, the package's object files and
/// attachments, the job's logs): each is written to the attachment storage under the job, and a row
/// keeps its folder, name, type and storage location.
/// </summary>
[UnitOfWork]
public class ProjectMigrationAttachmentService : BaseEntityWithIdService<ProjectMigrationDbContext, ProjectMigrationAttachmentEntity, ProjectMigrationAttachmentDto>, IProjectMigrationAttachmentService
{
    private readonly IStorageClientProvider _storageClientProvider;

    public ProjectMigrationAttachmentService(
        IDbContextProvider<ProjectMigrationDbContext> dbContextProvider,
        IServiceUtilities<ProjectMigrationAttachmentService> serviceUtilities,
        IStorageClientProvider storageClientProvider)
        : base(dbContextProvider, serviceUtilities)
    {
        _storageClientProvider = storageClientProvider;
    }

    public async Task<ProjectMigrationAttachmentDto> AddAsync(CreateProjectMigrationAttachment attachment)
    {
        var location = _storageClientProvider.CreateStorageLocation(AttachmentSource.TestManagementHub, attachment.Type,
            attachment.ProjectMigrationJobId, attachment.FileName, attachment.Folder);
        await _storageClientProvider.CreateClient().WriteObjectAsync(location, attachment.Stream, CancellationToken);

        // the stored row gets its location in a unit of work of its own, as an update does
        var created = await CreateEntityAsync(attachment);
        using var uow = CreateTransactionUow();
        var entity = await FindEntityByIdAsync(created.Id);
        entity.Location = location.ToJson();
        entity.StorageClientProviderType = StorageClientProviderType.File;
        entity.CreatedBy = attachment.UserId;
        if (entity.FileSize <= 0 && attachment.Stream.CanSeek)
            entity.FileSize = attachment.Stream.Length;
        await uow.CompleteAsync(CancellationToken);
        return MapToDto(entity);
    }

    public async Task<IEnumerable<ProjectMigrationAttachmentDto>> GetProjectMigrationAttachmentsAsync(ProjectMigrationAttachmentRequestModel request)
    {
        var query = GetQueryable().Where(a => a.ProjectMigrationJobId == request.MigrationJobId);
        if (request.Types?.Any() == true)
            query = query.Where(a => request.Types.Contains(a.Type));
        if (!string.IsNullOrEmpty(request.Folder))
            query = query.Where(a => a.Folder == request.Folder);
        if (!string.IsNullOrEmpty(request.FileName))
            query = query.Where(a => a.FileName == request.FileName);
        if (request.FileSize > 0)
            query = query.Where(a => a.FileSize == request.FileSize);
        var entities = await query.OrderBy(a => a.Created).ToListAsync(CancellationToken);
        return entities.Select(MapToDto).ToList();
    }

    public async Task<MigrationAttachmentDownloadDto> GetDownloadStreamForIdAsync(Guid attachmentId)
    {
        var entity = await FindEntityByIdAsync(attachmentId);
        var location = _storageClientProvider.CreateStorageLocation(entity.Location);
        var stream = await _storageClientProvider.CreateClient(entity.StorageClientProviderType).GetObjectStreamAsync(location, CancellationToken);
        return new MigrationAttachmentDownloadDto { Id = entity.Id, FileName = entity.FileName, Stream = stream };
    }

    public async Task DeleteAsync(DeleteProjectMigrationAttachment command)
    {
        var entity = await FindEntityByIdAsync(command.Id, throwNotFound: false);
        if (entity == null)
            return;
        if (!string.IsNullOrEmpty(entity.Location))
        {
            var location = _storageClientProvider.CreateStorageLocation(entity.Location);
            await Retry.IfThrowsAsync(() => _storageClientProvider.CreateClient(entity.StorageClientProviderType).DeleteObjectAsync(location, CancellationToken), _logger);
        }
        await DeleteEntityAsync(command, command.Id);
    }

    public async Task<IEnumerable<ProjectMigrationAttachmentDto>> GetExpiredAttachmentsAsync()
    {
        var now = DateTime.UtcNow;
        var entities = await GetQueryable().Where(a => a.ExpiryTime != null && a.ExpiryTime <= now).ToListAsync(CancellationToken);
        return entities.Select(MapToDto).ToList();
    }

    public Task<ProjectMigrationAttachmentDto> GetByIdAsync(Guid id) => GetEntityAsDtoByIdAsync(id);

    protected override Task OnBeforeCreate(ProjectMigrationAttachmentEntity entity, ICommand command)
    {
        entity.Created = DateTime.UtcNow;
        return base.OnBeforeCreate(entity, command);
    }
}
