using System;
using Newtonsoft.Json;
using UiPath.Orchestrator.Application.Dto.Tasks;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Dto.Events
{
    /// <summary>
    /// The task of a task event; the kinds of task event add their fields after these (order 101 on).
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.DefaultNamingStrategy))]
    public abstract class BaseWebhookTaskDto
    {
        protected BaseWebhookTaskDto(TaskDto taskDto)
        {
            Id = taskDto.Id;
            Title = taskDto.Title;
            Status = taskDto.Status;
            CreationTime = taskDto.CreationTime;
            TaskCatalogName = taskDto.TaskCatalogName;
            OrganizationUnitId = taskDto.OrganizationUnitId;
        }

        [JsonProperty(Order = 1)]
        public long Id { get; }

        [JsonProperty(Order = 2)]
        public string Title { get; }

        [JsonProperty(Order = 3)]
        public TaskStatus Status { get; }

        [JsonProperty(Order = 4)]
        public DateTime CreationTime { get; }

        [JsonProperty(Order = 5)]
        public string TaskCatalogName { get; }

        [JsonProperty(Order = 6)]
        public long OrganizationUnitId { get; }
    }
}
