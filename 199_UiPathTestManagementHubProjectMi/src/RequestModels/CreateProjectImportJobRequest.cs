/*
 * Carries the manifest, the starting status and the options for a new import job. The manifest and
 * the options stay null when the JSON leaves them out.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;

public class CreateProjectImportJobRequest
{
    [JsonProperty("manifest")]
    public ManifestDto Manifest { get; set; } = null;
    /// <summary>
    /// The status is written and read by name, and when omitted it stays None.
    /// </summary>
    [JsonProperty("status")]
    [JsonConverter(typeof(StringEnumConverter))]
    public MigrationJobStatus Status { get; set; } = MigrationJobStatus.None;
    [JsonProperty("options")]
    public ProjectImportJobOptionsDto Options { get; set; } = null;
}
