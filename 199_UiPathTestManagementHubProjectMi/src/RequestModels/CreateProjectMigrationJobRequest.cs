/*
 * Describes a request to create a project migration job: a manifest, the job options, and a status
 * and type that are written to and read from JSON as enum names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels
{
    public class CreateProjectMigrationJobRequest
    {
        [JsonProperty("manifest")]
        public ManifestDto Manifest { get; set; }

        [JsonProperty("options")]
        public MigrationJobOptionsDto Options { get; set; }

        /// <summary>
        /// StringEnumConverter writes the name rather than the number; None stays when the JSON
        /// omits this key.
        /// </summary>
        [JsonProperty("status")]
        [JsonConverter(typeof(StringEnumConverter))]
        public MigrationJobStatus Status { get; set; } = MigrationJobStatus.None;

        /// <summary>
        /// When the JSON omits this key, the job is an import.
        /// </summary>
        [JsonProperty("type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public MigrationJobType Type { get; set; } = MigrationJobType.ImportProject;
    }
}
