/*
 * Binds an uploaded file and its migration job id from the multipart form fields file and
 * projectMigrationJobId.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;

public class CreateProjectMigrationAttachmentRequest
{
    [FromForm(Name = "file")]
    public IFormFile File { get; set; }
    [FromForm(Name = "projectMigrationJobId")]
    public Guid ProjectMigrationJobId { get; set; }
}
