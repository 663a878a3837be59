/*
 * Selects migration attachments by job, type list, folder, file name and size.
 */
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;

public class ProjectMigrationAttachmentRequestModel
{
    public Guid MigrationJobId { get; set; }
    /// <summary>
    /// Stays null unless set, so it is not an empty list.
    /// </summary>
    public List<MigrationAttachmentType> Types { get; set; } = null;
    public string Folder { get; set; } = string.Empty;
    public string FileName { get; set; } = string.Empty;
    public long FileSize { get; set; } = 0;
}
