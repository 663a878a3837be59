/*
 * Minimal release description nested in webhook job payloads, serialized with property names kept
 * as declared.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UiPath.Orchestrator.Application.Dto.Events.Wrappers
{
    [JsonObject(NamingStrategyType = typeof(DefaultNamingStrategy))]
    public class WebhookSimpleReleaseDto
    {
        public long Id { get; set; }
        public string Key { get; set; }
        public string ProcessKey { get; set; }
    }
}
