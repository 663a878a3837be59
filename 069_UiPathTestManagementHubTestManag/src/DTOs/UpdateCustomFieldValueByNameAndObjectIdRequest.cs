/*
 * Request updating a custom field's value, found by field name and object id. The object's type is
 * given in JSON as its enum name through StringEnumConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class UpdateCustomFieldValueByNameAndObjectIdRequest
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("value")]
    public string Value { get; set; }

    [JsonProperty("objectId")]
    public Guid ObjectId { get; set; }

    [JsonProperty("objectType")]
    [JsonConverter(typeof(StringEnumConverter))]
    public ObjectType ObjectType { get; set; }
}
