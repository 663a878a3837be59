/*
 * Read-only webhook view of a processing exception that reads the reason, details, type, image
 * path and creation time from the wrapped object on each access.
 */
using System;
using Newtonsoft.Json;
using UiPath.Orchestrator.Application.Dto.Queues;
using UiPath.Orchestrator.DataContracts.Queues;

namespace UiPath.Orchestrator.Application.Dto.Events.Wrappers
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.DefaultNamingStrategy))]
    public sealed class WebhookProcessingExceptionDto
    {
        private readonly ProcessingExceptionDto _wrapped;

        public WebhookProcessingExceptionDto(ProcessingExceptionDto wrapped)
        {
            _wrapped = wrapped ?? throw new ArgumentNullException(nameof(wrapped));
        }

        public string Reason => _wrapped.Reason;
        public string Details => _wrapped.Details;
        public ProcessingExceptionType Type => _wrapped.Type;
        /// <summary>
        /// Exposes the exception's creation time under the name Timestamp.
        /// </summary>
        public DateTime? Timestamp => _wrapped.CreationTime;
        public string AssociatedImageFilePath => _wrapped.AssociatedImageFilePath;
    }
}
