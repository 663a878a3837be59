/*
 * Task reassignment payload adding the current and previous assignee IDs, either of which may be
 * null.
 */
using Newtonsoft.Json;

namespace UiPath.WebhookService.Model
{
    public class WebhookTaskAssignmentChangedDto : BaseWebhookTaskDto
    {
        [JsonProperty(Order = 100)]
        public long? AssignedToUserId { get; set; }

        [JsonProperty(Order = 101)]
        public long? AssignedToUserIdOldValue { get; set; }
    }
}
