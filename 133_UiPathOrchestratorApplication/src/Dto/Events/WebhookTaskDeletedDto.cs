/*
 * Task webhook payload for a deletion; it adds the action text, the deleting user and the deletion
 * time taken from the task.
 */
using System;
using Newtonsoft.Json;
using UiPath.Orchestrator.Application.Dto.Tasks;

namespace UiPath.Orchestrator.Application.Dto.Events
{
    public class WebhookTaskDeletedDto : BaseWebhookTaskDto
    {
        public WebhookTaskDeletedDto(TaskDto taskDto, string action) : base(taskDto)
        {
            Action = action;
            DeleterUserId = taskDto.DeleterUserId;
            DeletionTime = taskDto.DeletionTime;
        }

        /// <summary>
        /// Order values 101 to 103 serialize these three, in sequence, after properties with a
        /// lower Order or none.
        /// </summary>
        [JsonProperty(Order = 101)]
        public string Action { get; }

        [JsonProperty(Order = 102)]
        public long? DeleterUserId { get; }

        [JsonProperty(Order = 103)]
        public DateTime? DeletionTime { get; }
    }
}
