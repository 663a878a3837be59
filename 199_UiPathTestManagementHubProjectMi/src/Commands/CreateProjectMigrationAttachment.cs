/*
 * Command passed to IProjectMigrationAttachmentService.AddAsync to store a stream as an attachment
 * of a migration job and project, under a folder and file name. Unless set, Overwrite is true,
 * SkipAddAttachmentCheck false, FileSize 0 and ExpiryTime null, and Type picks a
 * MigrationAttachmentType.
 */
using System;
using System.IO;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;

public class CreateProjectMigrationAttachment : CommandBase
{
    public Stream Stream { get; set; }
    public string FileName { get; set; } = string.Empty;
    public long FileSize { get; set; } = 0;
    public string Folder { get; set; } = string.Empty;
    public Guid? UserId { get; set; }
    public bool Overwrite { get; set; } = true;
    public Guid ProjectMigrationJobId { get; set; }
    public Guid ProjectId { get; set; }
    public DateTime? ExpiryTime { get; set; }
    public MigrationAttachmentType Type { get; set; }
    public bool SkipAddAttachmentCheck { get; set; } = false;
}
