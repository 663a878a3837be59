/*
 * Holds one custom field's value as a string, tied to the id and type of the object it belongs to.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public sealed class CustomFieldValueDto
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }
        
        [JsonProperty("name")]
        public string Name { get; set; }
        
        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("objectId")]
        public Guid ObjectId { get; set; }

        /// <summary>
        /// There is no converter attribute here, so the enum's JSON form follows the serializer
        /// settings.
        /// </summary>
        [JsonProperty("objectType")]
        public ObjectType ObjectType { get; set; }
    }
}
