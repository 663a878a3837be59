/*
 * Request updating a custom field definition's name, description, default value and value hints,
 * each a string bound to a camelCase JSON name.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public sealed class UpdateCustomFieldDefinitionRequest
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("defaultValue")]
    public string DefaultValue { get; set; }

    [JsonProperty("valueHints")]
    public string ValueHints { get; set; }
}
