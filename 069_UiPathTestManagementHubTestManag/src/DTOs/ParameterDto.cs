/*
 * A stored parameter with its name, default value and hint, tied to an object, an object type and
 * a project, plus audit timestamps and users.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class ParameterDto
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("defaultValue")]
        public string DefaultValue { get; set; }

        [JsonProperty("hint")]
        public string Hint { get; set; }

        [JsonProperty("objectId")]
        public Guid ObjectId { get; set; }

        [JsonProperty("objectType")]
        public ObjectType ObjectType { get; set; }

        [JsonProperty("projectId")]
        public Guid ProjectId { get; set; }

        [JsonProperty("created")]
        public DateTime Created { get; set; }

        /// <summary>
        /// The user ids are nullable, so a missing creator or updater stays null, while the
        /// DateTime stamps always hold some value.
        /// </summary>
        [JsonProperty("createdBy")]
        public Guid? CreatedBy { get; set; }

        [JsonProperty("updated")]
        public DateTime Updated { get; set; }

        [JsonProperty("updatedBy")]
        public Guid? UpdatedBy { get; set; }
    }
}
