using System;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;

/// <summary>
/// Command that starts an import or export job for a project.
/// </summary>
public class CreateProjectMigrationJob : CommandBase
{
    /// <summary>
    /// Relative URL to the Project Migration API's attachment endpoints. 
    /// This should contain /tm at the beginning
    /// </summary>
    public string TMRelativeUrl { get; set; } = string.Empty;
    public ManifestDto Manifest { get; set; }
    public Guid ProjectId { get; set; }
    public MigrationJobStatus Status { get; set; }
    public MigrationJobType Type { get; set; }
    /// <summary>
    /// Free-form job options; options left unset fall back to the defaults in
    /// ProjectMigrationDtoConstants.
    /// </summary>
    public JObject Options { get; set; }
}
