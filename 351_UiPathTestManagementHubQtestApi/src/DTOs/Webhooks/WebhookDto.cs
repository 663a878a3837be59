using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Qtest.Api.DTOs.Webhooks;

/// <summary>
/// What the service posts to a registered webhook: the event and the object it is about.
/// </summary>
public class WebhookDto
{
    [JsonProperty("event_type")] public string EventType { get; set; }

    [JsonProperty("requirement")] public WebhookObjectDto Requirement { get; set; }

    [JsonProperty("testcase")] public WebhookObjectDto Testcase { get; set; }
}

public class WebhookObjectDto
{
    [JsonProperty("id")] public int Id { get; set; }

    [JsonProperty("project_id")] public int ProjectId { get; set; }
}
