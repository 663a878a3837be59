/*
 * Read-only webhook view of an environment exposing its id, name and description. Each property
 * reads the wrapped object on access, and a null source is rejected up front.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.Orchestrator.Application.Dto.Events.Wrappers
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.DefaultNamingStrategy))]
    public sealed class WebhookEnvironmentDto
    {
        private readonly EnvironmentDto _wrapped;

        public WebhookEnvironmentDto(EnvironmentDto wrapped)
        {
            _wrapped = wrapped ?? throw new ArgumentNullException(nameof(wrapped));
        }

        public long Id => _wrapped.Id;

        public string Name => _wrapped.Name;

        public string Description => _wrapped.Description;
    }
}
