/*
 * Shapes one search hit as JSON: the object's key, its type written as an enum name by
 * StringEnumConverter, a label and a name, and two Guids, the object's id and its project id.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.Search.Abstractions.DTOs
{
    public class SearchResultDto
    {
        [JsonProperty("objKey")]
        public string ObjKey { get; set; }

        [JsonProperty("objType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ObjectType ObjType { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("projectId")]
        public Guid ProjectId { get; set; }
    }
}
