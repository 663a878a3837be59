using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

/// <summary>
/// Represents an ProjectMigrationAttachment entity.
/// </summary>
[IntroducedIn("1.0.0")]
public class ProjectMigrationAttachmentDto : BaseDto
{
    /// <summary>
    /// Gets or sets the unique identifier of the ProjectMigrationAttachment.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("id")]
    public Guid Id { get; set; }

    /// <summary>
    /// The file name of the attachment.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("fileName")]
    public string FileName { get; set; } = string.Empty;

    /// <summary>
    /// The size of the file in bytes.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("fileSize")]
    public long FileSize { get; set; } = 0;

    /// <summary>
    /// The destination folder of the attachment.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("folder")]
    public string Folder { get; set; } = string.Empty;

    /// <summary>
    /// The location of the attachment.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("location")]
    public string Location { get; set; } = string.Empty;

    /// <summary>
    /// The type of the storage client provider.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("storageClientProviderType")]
    [JsonConverter(typeof(StringEnumConverter))]
    public StorageClientProviderType StorageClientProviderType { get; set; }

    /// <summary>
    /// Gets or sets the ProjectMigrationJobId of the entity.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("projectMigrationJobId")]
    public Guid ProjectMigrationJobId { get; set; }
    
    /// <summary>
    /// Gets or sets the created date of the entity.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("created")]
    public DateTime Created { get; set; }
    
    /// <summary>
    /// Gets or sets the user id who created the file, this is nullable because we can't determine the user in all cases.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("createdBy")]
    public Guid? CreatedBy { get; set; }

    /// <summary>
    /// Gets or sets the type of the attachment.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("type")]
    public MigrationAttachmentType Type { get; set; }

    /// <summary>
    /// Gets or sets the expiry time of the attachment.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("expiryTime")]
    public DateTime? ExpiryTime { get; set; }
    
    /// <summary>
    /// Gets or sets the ProjectId of the entity.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("projectId")]
    public Guid ProjectId { get; set; }

    /// <summary>
    /// Gets or sets the TenantId of the entity.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("tenantId")]
    public Guid TenantId { get; set; }
}
