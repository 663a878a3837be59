/*
 * Task webhook payload for a forwarded task; it adds the id of the forwarding user, which is
 * passed in separately from the task.
 */
using Newtonsoft.Json;
using UiPath.Orchestrator.Application.Dto.Tasks;

namespace UiPath.Orchestrator.Application.Dto.Events
{
    public class WebhookTaskForwardedDto : BaseWebhookTaskDto
    {
        public WebhookTaskForwardedDto(TaskDto taskDto, long forwardedByUserId) : base(taskDto)
        {
            ForwardedByUserId = forwardedByUserId;
        }

        [JsonProperty(Order = 101)]
        public long ForwardedByUserId { get; }
    }
}
