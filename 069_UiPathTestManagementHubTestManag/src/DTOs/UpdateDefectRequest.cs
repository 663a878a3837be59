/*
 * Request updating a defect's link, link label, priority and status, with priority and status sent
 * as free strings rather than enums.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class UpdateDefectRequest
    {
        [JsonProperty("link")]
        public string Link { get; set; }

        [JsonProperty("linkLabel")]
        public string LinkLabel { get; set; }

        [JsonProperty("priority")]
        public string Priority { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }
    }
}
