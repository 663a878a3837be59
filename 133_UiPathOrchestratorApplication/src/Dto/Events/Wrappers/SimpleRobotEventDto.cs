using Newtonsoft.Json;

namespace UiPath.Orchestrator.Application.Dto.Events.Wrappers
{
    /// <summary>
    /// A robot in an event: its id, name and machine's name.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.DefaultNamingStrategy))]
    public class SimpleRobotEventDto
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string MachineName { get; set; }
    }
}
