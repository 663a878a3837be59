using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs
{
    /// <summary>
    /// One log row per migration step, recording the package folder and file it handled, the entity
    /// type, its status and how many objects it covered. The Order values fix the position of each
    /// property, so keep them unique and append new properties after 12. Enum values are written by
    /// name, so renaming a member changes the stored text. Created and Updated are the fields used
    /// to recover the order in which steps ran. Folder, FileName and MigrationStep start empty, and
    /// ObjectCount starts at 0.
    /// </summary>
    [IntroducedIn("1.0.0")]
    public class ProjectMigrationStepLogDto : BaseDto
    {
        /// <summary>
        /// Gets or sets the unique identifier of the ProjectMigrationLog.
        /// </summary>
        [Order(1)]
        [IntroducedIn("1.0.0")]
        [JsonProperty("id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the migrationStep of the entry.
        /// </summary>
        [Order(2)]
        [IntroducedIn("1.0.0")] 
        [JsonProperty("migrationStep")]
        public string MigrationStep { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the folder of the entry.
        /// </summary>
        [Order(3)]
        [IntroducedIn("1.0.0")] 
        [JsonProperty("folder")]
        public string Folder { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the fileName of the entry.
        /// </summary>
        [Order(4)]
        [IntroducedIn("1.0.0")] 
        [JsonProperty("fileName")]
        public string FileName { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the entityType of the entry.
        /// </summary>
        [Order(5)]
        [IntroducedIn("1.0.0")]
        [JsonConverter(typeof(StringEnumConverter))] 
        [JsonProperty("entityType")]
        public MigrationEntityType EntityType { get; set; }
        
        /// <summary>
        /// Gets or sets the status of the entry.
        /// </summary>
        [Order(6)]
        [IntroducedIn("1.0.0")]
        [JsonConverter(typeof(StringEnumConverter))] 
        [JsonProperty("status")]
        public MigrationStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the object count associated with the entry.
        /// </summary>
        [Order(7)]
        [IntroducedIn("1.0.0")] 
        [JsonProperty("objectCount")]
        public int ObjectCount { get; set; } = 0;

        /// <summary>
        /// Gets or sets the created date of the entry.
        /// </summary>
        /// <remarks>
        /// This date field is mainly useful for filtering, sorting and finding out the import order of steps.
        /// </remarks>
        [Order(8)]
        [IntroducedIn("1.0.0")] 
        [JsonProperty("created")]
        public DateTime Created { get; set; }

        /// <summary>
        /// Gets or sets the updated date of the entry.
        /// </summary>
        /// <remarks>
        /// This date field is mainly useful for filtering, sorting and finding out the import order of steps.
        /// </remarks>
        [Order(9)]
        [IntroducedIn("1.0.0")] 
        [JsonProperty("updated")]
        public DateTime Updated { get; set; }

        // Relationships
        
        /// <summary>
        /// Gets or sets the ProjectMigrationJobId of the entity.
        /// </summary>
        [Order(10)]
        [IntroducedIn("1.0.0")]
        [JsonProperty("projectMigrationJobId")]
        public Guid ProjectMigrationJobId { get; set; }
        
        /// <summary>
        /// Gets or sets the ProjectId of the entity.
        /// </summary>
        [Order(11)]
        [IntroducedIn("1.0.0")]
        [JsonProperty("projectId")]
        public Guid ProjectId { get; set; }

        /// <summary>
        /// Gets or sets the TenantId of the entity.
        /// </summary>
        [Order(12)]
        [IntroducedIn("1.0.0")]
        [JsonProperty("tenantId")]
        public Guid TenantId { get; set; }
    }
}
