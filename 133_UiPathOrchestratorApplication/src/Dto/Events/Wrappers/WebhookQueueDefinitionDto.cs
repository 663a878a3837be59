using System;
using UiPath.Orchestrator.Core.Events;
using UiPath.Orchestrator.Resources.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UiPath.Orchestrator.Application.Dto.Queues;

namespace UiPath.Orchestrator.Application.Dto.Events.Wrappers
{
    /// <summary>
    /// Wrapper around <see cref="QueueDefinitionDto"/> for sending notifications about queues.
    /// </summary>
    /// <remarks>It is a pass-through for now, just to be able to customize webhook notification payloads if we ever need.</remarks>
    [JsonObject(NamingStrategyType=typeof(DefaultNamingStrategy))]
    public sealed class WebhookQueueDefinitionDto
    {
        private readonly QueueDefinitionDto _wrapped;

        /// <param name="wrapped">Queue to be wrapped.</param>
        public WebhookQueueDefinitionDto(QueueDefinitionDto wrapped)
        {
            // A null queue is rejected at construction, so the forwarding properties never hit a
            // null wrapped object.
            _wrapped = wrapped ?? throw new ArgumentNullException(nameof(wrapped));
        }

        /// <summary>
        /// Each property reads the wrapped queue on every access, so later changes to it show up in
        /// the payload.
        /// </summary>
        public long Id => _wrapped.Id;
        public string Name => _wrapped.Name;
        public string Description => _wrapped.Description;
        public int MaxNumberOfRetries => _wrapped.MaxNumberOfRetries;
        public bool AcceptAutomaticallyRetry => _wrapped.AcceptAutomaticallyRetry;
        public bool EnforceUniqueReference => _wrapped.EnforceUniqueReference;
        public int SlaInMinutes => _wrapped.SlaInMinutes;
        public int RiskSlaInMinutes => _wrapped.RiskSlaInMinutes;
    }
}
