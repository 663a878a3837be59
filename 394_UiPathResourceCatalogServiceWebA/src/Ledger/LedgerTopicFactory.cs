/*
 * Supplies the ledger topics a subscriber component listens to. The component id
 * "MessageBusForwarderSubscriber" gets the tag create, update and delete topics, and any other id
 * throws NotImplementedException.
 */
using System;
using System.Collections.Generic;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.ResourceCatalogService.Core.Ledger;

namespace UiPath.ResourceCatalogService.Web.Api.Ledger
{
    public class LedgerTopicFactory : ILedgerTopicFactory
    {
        public IEnumerable<LedgerTopic> Create(string componentId)
        {
            if (componentId == "MessageBusForwarderSubscriber")
            {
                return new List<LedgerTopic>
                {
                    new LedgerTopic
                    {
                        // Entity type and topic name are both the ledger topic constant; these
                        // three constants are the keys ResourceCatalogMessageBusForwarder maps to
                        // event types.
                        EntityType = LedgerTopics.TagsCreate, TopicName = LedgerTopics.TagsCreate
                    },
                    new LedgerTopic
                    {
                        EntityType = LedgerTopics.TagsUpdate, TopicName = LedgerTopics.TagsUpdate
                    },
                    new LedgerTopic
                    {
                        EntityType = LedgerTopics.TagsDelete, TopicName = LedgerTopics.TagsDelete
                    }
                };
            }

            throw new NotImplementedException();
        }
    }
}
