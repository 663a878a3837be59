/*
 * Single integer limit for project migration attachments; zero when the key is missing.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Configuration.Abstractions.DTOs;

public class ProjectMigrationConfigurationDto
{
    [JsonProperty("projectMigrationAttachmentMaxSizeInMB")]
    public int ProjectMigrationAttachmentMaxSizeInMB { get; set; }
}
