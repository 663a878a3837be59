/*
 * Holds export job options under the JSON key options, and they stay null when omitted.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;

public class CreateProjectExportJobRequest
{
    [JsonProperty("options")]
    public DTOs.ProjectExportJobOptionsDto Options { get; set; } = null;
}
