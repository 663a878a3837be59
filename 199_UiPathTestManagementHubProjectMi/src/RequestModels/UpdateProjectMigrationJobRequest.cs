/*
 * Names the job to update by its id and gives the status to set, which is written and read by its
 * enum name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;

public class UpdateProjectMigrationJobRequest
{
    [JsonProperty("id")]
    public Guid Id { get; set; }
    
    [JsonProperty("status")]
    [JsonConverter(typeof(StringEnumConverter))]
    public MigrationJobStatus Status { get; set; }
}
