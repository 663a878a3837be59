/*
 * Describes one requirement as a JSON record: an optional connector GUID, a string ID and a name,
 * plus a free-text description and a foreign reference. The ID and name are each limited to 255
 * characters by MaxLength and by a converter given the same limit. The string properties start as
 * empty strings, so they stay non-null when the JSON omits them.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.JsonConverters;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs
{
    /// <summary>
    /// Id is a string, unlike the GUID in ConnectorRequirementId, so it can hold any identifier
    /// text up to 255 characters.
    /// </summary>
    [IntroducedIn("1.0.0")]
    public class RequirementDto : BaseDto
    {
        /// <summary>
        /// Backing field for ConnectorRequirementId; it stays null until a value is assigned or
        /// read from JSON.
        /// </summary>
        private Guid? connectorRequirementId;

        /// <summary>
        /// The connector Requirement ID.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("connectorRequirementId")]
        public Guid? ConnectorRequirementId
        {
            // The accessors read and write the field directly, with no extra logic.
            get => connectorRequirementId;
            set => connectorRequirementId = value;
        }

        /// <summary>
        /// The Requirement ID.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("id")]
        [MaxLength(255)]
        [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
        public string Id { get; set; } = string.Empty;
        
        /// <summary>
        /// The requirement name.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("name")]
        [MaxLength(255)]
        [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// The requirement description.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("description")]
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// The requirement foreign reference.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("foreignRef")]
        public string ForeignRef { get; set; } = string.Empty;
    }
}
