/*
 * Carries a status string and a hard-delete flag for the callback body.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Platform.Abstractions.DTOs.Oms
{
    public class OmsRequestDto
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("isHardDelete")]
        public bool IsHardDelete { get; set; } = true;
    }
}
