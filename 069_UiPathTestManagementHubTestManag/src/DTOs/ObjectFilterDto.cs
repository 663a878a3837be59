/*
 * A stored filter attached to an object, with the object's type, the filter type and a raw JSON
 * expression.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class ObjectFilterDto
    {
        /// <summary>
        /// No name is given, so the key follows the property name, unlike the lowerCamel keys
        /// below.
        /// </summary>
        [JsonProperty]
        public Guid Id { get; set; }
        
        [JsonProperty("objectId")]
        public Guid ObjectId { get; set; }

        /// <summary>
        /// Both enums are written by name through StringEnumConverter, unlike
        /// CreateObjectFilterRequest, whose FilterType has no converter attribute.
        /// </summary>
        [JsonProperty("objectType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ObjectType ObjectType { get; set; }

        [JsonProperty("filterType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public FilterType FilterType { get; set; }

        [JsonProperty("filterExpression")]
        public JToken FilterExpression { get; set; }
    }
}
