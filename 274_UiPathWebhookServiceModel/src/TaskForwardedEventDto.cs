using Newtonsoft.Json;

namespace UiPath.WebhookService.Model;

/// <summary>
/// The attribute name and the Type override must stay the same string, "task.forwarded".
/// </summary>
[WebhookEvent("task.forwarded")]
public class TaskForwardedEventDto : BaseTaskEventDto<WebhookTaskForwardedDto>
{
    /// <inheritdoc />
    public override string Type => "task.forwarded";
}

/// <summary>
/// ForwardedByUserId is not nullable, so it is always written to the JSON, as 0 when never set.
/// </summary>
public class WebhookTaskForwardedDto : BaseWebhookTaskDto
{
    /// <summary>
    /// Forwarded person user id of the task.
    /// </summary>
    [JsonProperty(Order = 101)]
    public long ForwardedByUserId { get; set; }
}
