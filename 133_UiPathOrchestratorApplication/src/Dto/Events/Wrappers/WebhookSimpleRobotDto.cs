/*
 * Minimal robot description nested in webhook job payloads, serialized with property names kept as
 * declared.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UiPath.Orchestrator.Application.Dto.Events.Wrappers
{
    [JsonObject(NamingStrategyType = typeof(DefaultNamingStrategy))]
    public class WebhookSimpleRobotDto
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string MachineName { get; set; }
    }
}
