using UiPath.Orchestrator.Application.Webhooks;
using UiPath.Orchestrator.Webhooks.Configuration;
using UiPath.Orchestrator.Webhooks.Dto;

namespace UiPath.Orchestrator.Application.Dto.Events
{
    /// <summary>
    /// A task event (offered only with the tasks module enabled).
    /// </summary>
    [WebhookEvent(WebhookEvents.TaskAssignmentChanged)]
    public class TaskAssignmentChangedEventDto : WebhookEventDto
    {
        public TaskAssignmentChangedEventDto(BaseWebhookTaskDto task)
        {
            Task = task;
        }

        public BaseWebhookTaskDto Task { get; }
    }
}
