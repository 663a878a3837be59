using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs
{
    /// <summary>
    /// One log row per migrated object, tying the identifier it had in the package to the one it
    /// got after migration. The Order values fix the position of each property, so keep them unique
    /// and append new properties after 12. Enum members are written by name through
    /// StringEnumConverter, so renaming a member changes the stored text. OldObjectIdentifier,
    /// Details and ObjectJson start as empty strings, while NewObjectIdentifier and EntityName
    /// start as null until they are set.
    /// </summary>
    [IntroducedIn("1.0.0")]
    public class ObjectMigrationLogDto : BaseDto
    {
        /// <summary>
        /// Gets or sets the unique identifier of the ObjectMigrationLog.
        /// </summary>
        [Order(1)]
        [IntroducedIn("1.0.0")]
        [JsonProperty("id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the old object identifier of the entry before migration.
        /// </summary>
        [Order(2)]
        [IntroducedIn("1.0.0")] 
        [JsonProperty("oldObjectIdentifier")]
        public string OldObjectIdentifier { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the new object identifier of the entry after the migration.
        /// </summary>
        [Order(3)]
        [IntroducedIn("1.0.0")]
        [JsonProperty("newObjectIdentifier")] 
        public string NewObjectIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the entityType of the entry.
        /// </summary>
        [Order(4)]
        [IntroducedIn("1.0.0")]
        [JsonConverter(typeof(StringEnumConverter))] 
        [JsonProperty("entityType")]
        public MigrationEntityType EntityType { get; set; }

        /// <summary>
        /// Gets or sets the entityName of the entry.
        /// </summary>
        [Order(5)]
        [IntroducedIn("1.0.0")] 
        [JsonProperty("entityName")]
        public string EntityName { get; set; }

        /// <summary>
        /// Gets or sets the status of the entry.
        /// </summary>
        [Order(6)]
        [IntroducedIn("1.0.0")]
        [JsonConverter(typeof(StringEnumConverter))] 
        [JsonProperty("status")]
        public MigrationStatus Status { get; set; }

        /// <summary>
        /// Additional details about the migration if any exist.
        /// </summary>
        [Order(7)]
        [IntroducedIn("1.0.0")] 
        [JsonProperty("details")]
        public string Details { get; set; } = string.Empty;

        /// <summary>
        /// The serialized object at migration time.
        /// </summary>
        [Order(8)]
        [IntroducedIn("1.0.0")] 
        [JsonProperty("objectJson")]
        public string ObjectJson { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the created date of the entity.
        /// </summary>
        [Order(9)]
        [IntroducedIn("1.0.0")] 
        [JsonProperty("created")]
        public DateTime Created { get; set; }
        
        // Relationships
        
        /// <summary>
        /// Gets or sets the ProjectMigrationJobId of the entity.
        /// </summary>
        [Order(10)]
        [IntroducedIn("1.0.0")]
        [JsonProperty("projectMigrationJobId")] 
        public Guid ProjectMigrationJobId { get;  set; }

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
