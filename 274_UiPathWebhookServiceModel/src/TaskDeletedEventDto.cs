using System;
using Newtonsoft.Json;

namespace UiPath.WebhookService.Model;

/// <summary>
/// Event dto of task deleted.
/// </summary>
[WebhookEvent("task.deleted")]
public class TaskDeletedEventDto : BaseTaskEventDto<WebhookTaskDeletedDto>
{
    /// <inheritdoc />
    public override string Type => "task.deleted";

    /// <summary>
    /// Empty constructor. The event name in the attribute and the Type override both read
    /// "task.deleted", and the two must stay the same string. The task fields carry JSON orders 101
    /// to 103, and their nullable types let deleter and time be left unset.
    /// </summary>
    public TaskDeletedEventDto()
    {
    }
}

/// <summary>
/// Task dto of for task deleted.
/// </summary>
public class WebhookTaskDeletedDto : BaseWebhookTaskDto
{
    /// <summary>
    /// Deleted action of the task.
    /// </summary>
    [JsonProperty(Order = 101)]
    public string Action { get; set; }

    /// <summary>
    /// Deleter user id of the task.
    /// </summary>
    [JsonProperty(Order = 102)]
    public long? DeleterUserId { get; set; }

    /// <summary>
    /// Deletion time of the task.
    /// </summary>
    [JsonProperty(Order = 103)]
    public DateTime? DeletionTime { get; set; }
}
