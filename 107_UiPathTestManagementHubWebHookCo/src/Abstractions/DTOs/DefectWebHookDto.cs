using Newtonsoft.Json;

namespace UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;

/// <summary>
/// Payload of defect.create, mapped from the stored task arguments.
/// </summary>
public class DefectWebHookDto : EventDto
{
    public DefectWebHookDto()
    {
        Type = EventTypeNames.DefectCreate;
    }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("tmDefectId")]
    public Guid TmDefectId { get; set; }

    [JsonProperty("tmProjectId")]
    public Guid TmProjectId { get; set; }

    [JsonProperty("tmTestCaseLogId")]
    public Guid TmTestCaseLogId { get; set; }

    [JsonProperty("linkedTmRequirements")]
    public IEnumerable<Guid> LinkedTmRequirements { get; set; }

    [JsonProperty("attachments")]
    public IEnumerable<WebHookAttachmentDto> Attachments { get; set; }
}
