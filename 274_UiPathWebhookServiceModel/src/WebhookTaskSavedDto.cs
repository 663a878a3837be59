/*
 * Task-saved payload with only the properties inherited from BaseWebhookTaskDto.
 */
using Newtonsoft.Json;

namespace UiPath.WebhookService.Model
{
    public class WebhookTaskSavedDto : BaseWebhookTaskDto
    {
    }
}
