/*
 * Contract for migration attachment files: AddAsync stores one from
 * CreateProjectMigrationAttachment, lookups go by request model or id, GetDownloadStreamForIdAsync
 * returns a download object for an id, and DeleteAsync removes one by command.
 * GetExpiredAttachmentsAsync takes no filter and returns whatever the implementation counts as
 * expired.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;

public interface IProjectMigrationAttachmentService
{
    Task<ProjectMigrationAttachmentDto> AddAsync(CreateProjectMigrationAttachment attachment);
    Task<IEnumerable<ProjectMigrationAttachmentDto>> GetProjectMigrationAttachmentsAsync(ProjectMigrationAttachmentRequestModel request);
    Task<MigrationAttachmentDownloadDto> GetDownloadStreamForIdAsync(Guid attachmentId);
    Task DeleteAsync(DeleteProjectMigrationAttachment command);
    Task<IEnumerable<ProjectMigrationAttachmentDto>> GetExpiredAttachmentsAsync();
    Task<ProjectMigrationAttachmentDto> GetByIdAsync(Guid id);
}
