/*
 * Task completion payload adding the assignee ID and an action string, both serialized after
 * lower-ordered properties.
 */
using Newtonsoft.Json;

namespace UiPath.WebhookService.Model
{
    public class WebhookTaskCompletedDto : BaseWebhookTaskDto
    {
        [JsonProperty(Order = 100)]
        public long? AssignedToUserId { get; set; }

        [JsonProperty(Order = 101)]
        public string Action { get; set; }
    }
}
