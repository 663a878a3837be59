/*
 * Turns tag ledger messages into CloudEvents for the message bus. The base MessageBusForwarder
 * receives the topic, scope and HTTP client name constants, and this class supplies the event
 * conversion and the tenant lookup. CreateCloudEvent maps the ledger event name to a namespaced
 * event type and parses the entity's custom data as the JSON payload. GetTenantInfo derives the
 * tenant from the tenant key and an AccountKey property inside that same JSON.
 */
using CloudNative.CloudEvents;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.SubscriberForwarders.Partitions;
using UiPath.ResourceCatalogService.Core.Exceptions;
using UiPath.ResourceCatalogService.Core.Ledger;
using UiPath.ResourceCatalogService.MessageBus.Forwarder;

namespace UiPath.ResourceCatalogService.Web.Api.Ledger
{
   public class ResourceCatalogMessageBusForwarder : MessageBusForwarder
    {
        private const string Topic = "RCS.Tags";
        private const string Scope = "MB.Publisher.ResourceCatalog";
        private const string HttpClientName = "MB_S2S_Client";

        private const string EventNamespace = "com.uipath.resourcecatalog.";

        /// <summary>
        /// Only these three ledger events can be converted; for example, TagsCreate becomes
        /// "com.uipath.resourcecatalog.tag.created".
        /// </summary>
        private readonly Dictionary<string, string> _ledgerEvents = new Dictionary<string, string>
        {
            { LedgerTopics.TagsCreate, $"{EventNamespace}tag.created" },
            { LedgerTopics.TagsUpdate, $"{EventNamespace}tag.updated" },
            { LedgerTopics.TagsDelete, $"{EventNamespace}tag.deleted" }
        };

        public ResourceCatalogMessageBusForwarder(IMessageBusPublisherFactory messageBusPublisherFactory, IPartitionKeyStrategy partitionKeyStrategy, ILoggerFactory loggerFactory) : base(messageBusPublisherFactory, Topic, Scope, HttpClientName, partitionKeyStrategy, loggerFactory)
        {
        }

        protected override CloudEvent CreateCloudEvent(LedgerMessage ledgerMessage)
        {
            if (!_ledgerEvents.TryGetValue(ledgerMessage.Entity.EventName, out var eventName))
            {
                throw new BusinessConflictException(ErrorCode.InvalidInput, $"Event {ledgerMessage.Entity.EventName} is unknown");
            }

            return new CloudEvent
            {
                Id = ledgerMessage.Entity.EntityId,
                Type = eventName,
                Source = new Uri("/resourcecatalog_", UriKind.Relative),
                Time = ledgerMessage.Entity.CreationTime,
                Data = JToken.Parse(ledgerMessage.Entity.CustomData),
            };
        }

        protected override TenantInfo GetTenantInfo(LedgerMessage ledgerMessage)
        {
            if (string.IsNullOrWhiteSpace(ledgerMessage.Entity.CustomData)) return TenantInfo.Null;
            // Here the JSON must be an object, since JObject.Parse throws on an array or a scalar.
            var customData = JObject.Parse(ledgerMessage.Entity.CustomData);

            // Both parts are required: a message with a tenant key but no exact "AccountKey"
            // property, or the reverse, gets TenantInfo.Null.
            if (ledgerMessage.Entity.TenantKey.HasValue && customData.TryGetValue("AccountKey", out var accountKeyToken))
            {
                return new TenantInfo(accountKeyToken.Value<string>(), ledgerMessage.Entity.TenantKey.ToString());
            }

            return TenantInfo.Null;
        }
    }
}
