/*
 * Request body carrying only the new custom field value, as a string.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class UpdateCustomFieldValueRequest
    {
        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
