using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs
{
    /// <summary>
    /// Persisted state of a single export or import job. New instances start as an ImportProject
    /// job in the Created status and NotPurged. Type and Status are written as enum names, but
    /// PurgeStatus carries no converter and so uses Newtonsoft's default numeric form.
    /// </summary>
    [IntroducedIn("1.0.0")]
    public class ProjectMigrationJobDto : BaseDto
    {
        /// <summary>
        /// The ID of the ProjectMigrationJob record
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("id")]
        public Guid Id { get; set; }

        /// <summary>
        /// The migration type.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("type")]
        public MigrationJobType Type { get; set; } = MigrationJobType.ImportProject;

        /// <summary>
        /// The internal package file schema version.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("schemaVersion")]
        public string SchemaVersion { get; set; } = string.Empty;

        /// <summary>
        /// The current status of the job.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("status")]
        [JsonConverter(typeof(StringEnumConverter))]
        public MigrationJobStatus Status { get; set; } = MigrationJobStatus.Created;

        /// <summary>
        /// The package name.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("packageName")]
        public string PackageName { get; set; } = string.Empty;
        
        /// <summary>
        /// Additional details about the job. These represent the error message if the job has failed.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("details")]
        public string Details { get; set; } = string.Empty;

        /// <summary>
        /// The purge status.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("purgeStatus")]
        public PurgeStatus PurgeStatus { get; set; } = PurgeStatus.NotPurged;

        /// <summary>
        /// The object count details.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("objectCountDetails")]
        public ObjectCountsDto ObjectCountDetails { get; set; }

        /// <summary>
        /// The project details.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("projectDetails")]
        public ProjectDto ProjectDetails { get; set; }

        /// <summary>
        /// The ID of the archive / package in Test Manager.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("tmPackageId")]
        public Guid? TMPackageId { get; set; }

        /// <summary>
        /// The size of the package in bytes.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("packageSize")]
        public long? PackageSize { get; set; }

        /// <summary>
        /// The task execution chunk size.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("chunkSize")]
        public int? ChunkSize { get; set; }

        /// <summary>
        /// The job options. They depend on the job type.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("options")]
        public JObject Options { get; set; }

        /// <summary>
        /// The retry count of the job.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("retryCount")]
        public int RetryCount { get; set; }

        /// <summary>
        /// The creation time of the job.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("created")]
        public DateTime? Created { get; set; }

        /// <summary>
        /// The last update time of the job.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("updated")]
        public DateTime? Updated { get; set; }

        /// <summary>
        /// The job execution start time.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("executionStarted")]
        public DateTime? ExecutionStarted { get; set; }

        /// <summary>
        /// The job execution end time.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("executionFinished")]
        public DateTime? ExecutionFinished { get; set; }

        /// <summary>
        /// The user that created the job.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("createdBy")]
        public Guid CreatedBy { get; set; }

        /// <summary>
        /// The user that last updated the job.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("updatedBy")]
        public Guid UpdatedBy { get; set; }

        /// <summary>
        /// The project ID on which the job is operating.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("projectId")]
        public Guid ProjectId { get; set; }

        /// <summary>
        /// The tenant ID on which the job is operating.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("tenantId")]
        public Guid TenantId { get; set; }

        /// <summary>
        /// The relative URL of the project from which the job was created.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("TMRelativeUrl")]
        public string TMRelativeUrl { get; set; }

        /// <summary>
        /// Multi-line dump of the job, one field per line, suitable for logs. Dates use the
        /// round-trip "O" format. A null date, option set or nested object prints as an empty value
        /// instead of throwing. Options are compacted onto a single line. ProjectDetails and
        /// ObjectCountDetails print whatever their own ToString returns.
        /// </summary>
        public override string ToString()
        {
            // The ExecutionFinished line ends with a comma that no other line has, so anything
            // parsing this text must allow for it.
            return $"JobId: {Id}{Environment.NewLine}" +
                $"Type: {Type}{Environment.NewLine}" +
                $"Status: {Status}{Environment.NewLine}" +
                $"RetryCount: {RetryCount}{Environment.NewLine}" +
                $"Created: {Created?.ToString("O")}{Environment.NewLine}" +
                $"CreatedBy: {CreatedBy}{Environment.NewLine}" +
                $"Updated: {Updated?.ToString("O")}{Environment.NewLine}" +
                $"Details: {Details}{Environment.NewLine}" +
                $"ProjectDetails: {ProjectDetails}{Environment.NewLine}" +
                $"Options: {Options?.ToString(Formatting.None)}{Environment.NewLine}" +
                $"ObjectCountDetails: {ObjectCountDetails}{Environment.NewLine}" +
                $"TMPackageId: {TMPackageId}{Environment.NewLine}" +
                $"PackageName: {PackageName}{Environment.NewLine}" +
                $"PackageSize: {PackageSize}{Environment.NewLine}" +
                $"ChunkSize: {ChunkSize}{Environment.NewLine}" +
                $"ExecutionStarted: {ExecutionStarted?.ToString("O")}{Environment.NewLine}" +
                $"ExecutionFinished: {ExecutionFinished?.ToString("O")},{Environment.NewLine}" +
                $"ProjectId: {ProjectId}{Environment.NewLine}" +
                $"TenantId: {TenantId}{Environment.NewLine}" +
                $"TMRelativeUrl: {TMRelativeUrl}";
        }
    }
}
