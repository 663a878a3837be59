/*
 * Names the label and the object type it should be removed from.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public sealed class DeleteObjectLabelRequest
    {
        [JsonProperty]
        public string Label { get; set; }

        [JsonProperty("objectType")]
        public ObjectType ObjectType { get; set; }
    }
}
