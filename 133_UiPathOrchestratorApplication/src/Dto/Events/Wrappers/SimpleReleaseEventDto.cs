using Newtonsoft.Json;

namespace UiPath.Orchestrator.Application.Dto.Events.Wrappers
{
    /// <summary>
    /// The release of a schedule or job event: its id, key and process key.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.DefaultNamingStrategy))]
    public class SimpleReleaseEventDto
    {
        public long Id { get; set; }
        public string Key { get; set; }
        public string ProcessKey { get; set; }
    }
}
