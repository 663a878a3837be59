/*
 * Adds a folder, under the JSON name folder, to TestSetExecutionDto.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class TestSetExecutionWithFolderDto : TestSetExecutionDto
    {
        [JsonProperty("folder")]
        public FolderDto Folder { get; set; }
    }
}
