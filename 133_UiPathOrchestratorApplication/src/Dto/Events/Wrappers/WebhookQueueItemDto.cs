/*
 * Exposes a queue item to webhook payloads as a read-only view over a QueueItemDto. Every property
 * is read from the wrapped object each time it is accessed, so nothing is copied at construction.
 * The default naming strategy makes the JSON names match the property names exactly as declared.
 * Nested robot, reviewer and exception objects are wrapped in their own webhook types, and a null
 * source stays null.
 */
using UiPath.Orchestrator.Application.Dto.Queues;
using UiPath.Orchestrator.DataContracts.Queues;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace UiPath.Orchestrator.Application.Dto.Events.Wrappers
{
    [JsonObject(NamingStrategyType = typeof(DefaultNamingStrategy))]
    public sealed class WebhookQueueItemDto
    {
        private readonly QueueItemDto _wrapped;
        public WebhookQueueItemDto(QueueItemDto wrapped)
        {
            // Failing here keeps every property getter from dereferencing a null wrapped item
            // later.
            _wrapped = wrapped ?? throw new ArgumentNullException(nameof(wrapped));
        }

        public long Id => _wrapped.Id;
        public Guid Key => _wrapped.Key;
        public string Reference => _wrapped.Reference;

        public long QueueDefinitionId => _wrapped.QueueDefinitionId;
        public ProcessingStatus Status => _wrapped.Status;
        public ReviewStatus ReviewStatus => _wrapped.ReviewStatus;
        /// <summary>
        /// A new wrapper is built on every read.
        /// </summary>
        public WebhookProcessingExceptionDto ProcessingException => _wrapped.ProcessingException == null
            ? null
            : new WebhookProcessingExceptionDto(_wrapped.ProcessingException);

        public DateTime? DueDate => _wrapped.DueDate;
        public Priority Priority => _wrapped.Priority;

        public DateTime CreationTime => _wrapped.CreationTime;
        public DateTime? DeferDate => _wrapped.DeferDate;

        public DateTime? StartProcessing => _wrapped.StartProcessing;

        public DateTime? EndProcessing => _wrapped.EndProcessing;

        public int SecondsInPreviousAttempts => _wrapped.SecondsInPreviousAttempts;
        public long? AncestorId => _wrapped.AncestorId;
        public int RetryNumber => _wrapped.RetryNumber;
        public string Progress => _wrapped.Progress;
        public long? ReviewerUserId => _wrapped.ReviewerUserId;

        public WebhookRobotDto Robot => _wrapped.Robot == null
            ? null
            : new WebhookRobotDto(_wrapped.Robot);

        public WebhookSimpleUserDto ReviewerUser => _wrapped.ReviewerUser == null
            ? null
            : new WebhookSimpleUserDto(_wrapped.ReviewerUser);

        /// <summary>
        /// Yields null when the content object is null. Otherwise the cast requires
        /// DynamicProperties to be a Dictionary&lt;string, object&gt; at runtime.
        /// </summary>
        public System.Collections.Generic.IDictionary<string, object> SpecificContent => (System.Collections.Generic.Dictionary<string, object>)_wrapped.SpecificContent?.DynamicProperties;
        public System.Collections.Generic.IDictionary<string, object> Output => (System.Collections.Generic.Dictionary<string, object>)_wrapped.Output?.DynamicProperties;
    }
}
