/*
 * Task webhook payload for a saved task, carrying only the base task data.
 */
using UiPath.Orchestrator.Application.Dto.Tasks;

namespace UiPath.Orchestrator.Application.Dto.Events
{
    public class WebhookTaskSavedDto : BaseWebhookTaskDto
    {
        public WebhookTaskSavedDto(TaskDto taskDto) : base(taskDto)
        {
        }
    }
}
