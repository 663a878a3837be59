/*
 * Folder as returned by Orchestrator: numeric Id, GUID Key, display name and active flag;
 * FolderDto.HasChanged compares Id and Key against stored values.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class OrchestratorFolderDto
    {
        [JsonProperty("Id")]
        public long Id { get; set; }

        [JsonProperty("Key")]
        public Guid Key { get; set; }

        [JsonProperty("DisplayName")]
        public string DisplayName { get; set; }

        [JsonProperty("IsActive")]
        public bool IsActive { get; set; }
    }
}
