/*
 * A label attached to an object, with its project, name, description and a flag for system labels.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class ObjectLabelDto
    {
        /// <summary>
        /// Id, Name and Description use bare attributes, so their keys follow the property names
        /// instead of explicit lowerCamel strings.
        /// </summary>
        [JsonProperty]
        public Guid Id { get; set; }

        [JsonProperty("objectId")]
        public Guid ObjectId { get; set; }

        [JsonProperty("objectType")]
        public ObjectType ObjectType { get; set; }

        [JsonProperty("projectId")]
        public Guid ProjectId { get; set; }

        [JsonProperty]
        public string Name { get; set; }

        [JsonProperty]
        public string Description { get; set; }

        [JsonProperty("systemLabel")]
        public bool SystemLabel { get; set; }
    }
}
