using Newtonsoft.Json;
using UiPath.Orchestrator.Application.Dto.Queues;

namespace UiPath.Orchestrator.Application.Dto.Events.Wrappers
{
    /// <summary>
    /// The queue of a queue item event.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.DefaultNamingStrategy))]
    public class QueueDefinitionEventDto
    {
        public QueueDefinitionEventDto(QueueDefinitionDto queue)
        {
            Id = queue.Id;
            Name = queue.Name;
            Description = queue.Description;
        }

        public long Id { get; }
        public string Name { get; }
        public string Description { get; }
    }
}
