/*
 * Maps a component id to the fixed set of ledger topics that component handles, each topic pairing
 * an entity type with a topic name. Create matches the exact, case-sensitive id to one private
 * builder per component. Any other id, including null, throws NotImplementedException. Each
 * builder builds a new list on every call, so separate callers never share a list instance.
 */
using System;
using System.Collections.Generic;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Interfaces;

namespace UiPath.Orchestrator.Core;

public class LedgerTopicFactory : ILedgerTopicFactory
{
    public IEnumerable<LedgerTopic> Create(string componentId)
    {
        // Supporting another component needs a new case here and a builder. Without one, that
        // component's id falls through to the throwing default.
        return componentId switch
        {
            "Monitoring" => CreateMonitoringTopic(),
            "ResourceCatalog" => CreateResourceCatalogTopic(),
            "ResourceCatalogIngester" => CreateResourceCatalogIngesterTopic(),
            "Action" => CreateActionTopic(),
            "AuthorizationDataSyncing" => CreateAuthorizationServiceTopic(),
            _ => throw new NotImplementedException(),
        };
    }

    /// <summary>
    /// Entity, folder and tenant change topics. Each topic name is its entity type followed by the
    /// action, for example "folders.delete" under "folders".
    /// </summary>
    private static IEnumerable<LedgerTopic> CreateResourceCatalogTopic()
    {
        return new List<LedgerTopic>
        {
            new() { EntityType = "entities", TopicName = "entities.create" },
            new() { EntityType = "entities", TopicName = "entities.delete" },
            new() { EntityType = "entities", TopicName = "entities.link" },
            new() { EntityType = "entities", TopicName = "entities.unlink" },
            new() { EntityType = "entities", TopicName = "entities.update" },
            new() { EntityType = "folders", TopicName = "folders.create" },
            new() { EntityType = "folders", TopicName = "folders.delete" },
            new() { EntityType = "folders", TopicName = "folders.update" },
            new() { EntityType = "tenants", TopicName = "tenants.create" },
            new() { EntityType = "tenants", TopicName = "tenants.delete" },
            new() { EntityType = "tenants", TopicName = "tenants.update" },
        };
    }

    /// <summary>
    /// Only tag updates and deletions are listed here. There are no create topics for tags.
    /// </summary>
    private static IEnumerable<LedgerTopic> CreateResourceCatalogIngesterTopic()
    {
        return new List<LedgerTopic>
        {
            new() { EntityType = "tags", TopicName = "tags.update" },
            new() { EntityType = "tags", TopicName = "tags.delete" },
        };
    }

    /// <summary>
    /// Task lifecycle topics whose entity type is the full topic name, unlike the other builders.
    /// Here EntityType "task.saved" pairs with TopicName "task.saved".
    /// </summary>
    private static IEnumerable<LedgerTopic> CreateActionTopic()
    {
        return new List<LedgerTopic>
        {
            new() { EntityType = "task.created", TopicName = "task.created" },
            new() { EntityType = "task.assignmentChanged", TopicName = "task.assignmentChanged" },
            new() { EntityType = "task.completed", TopicName = "task.completed" },
            new() { EntityType = "task.deleted", TopicName = "task.deleted" },
            new() { EntityType = "task.forwarded", TopicName = "task.forwarded" },
            new() { EntityType = "task.saved", TopicName = "task.saved" },
        };
    }

    /// <summary>
    /// Largest set, covering job, process, queue, queue item, machine, folder and tenant events.
    /// The folder and tenant entries repeat the resource catalog ones with the same names, listed
    /// in a different order.
    /// </summary>
    private static IEnumerable<LedgerTopic> CreateMonitoringTopic()
    {
        return new List<LedgerTopic>
        {
            new() { EntityType = "job", TopicName = "job.created"},
            new() { EntityType = "job", TopicName = "job.started"},
            new() { EntityType = "job", TopicName = "job.faulted"},
            new() { EntityType = "job", TopicName = "job.completed"},
            new() { EntityType = "job", TopicName = "job.stopped"},
            new() { EntityType = "job", TopicName = "job.suspended"},
            new() { EntityType = "job", TopicName = "job.pending"},
            new() { EntityType = "job", TopicName = "job.resumed"},
            new() { EntityType = "job", TopicName = "job.stopping"},
            new() { EntityType = "job", TopicName = "job.terminating"},

            new() { EntityType = "process", TopicName = "process.created"},
            new() { EntityType = "process", TopicName = "process.updated"},
            new() { EntityType = "process", TopicName = "process.deleted"},

            new() { EntityType = "queue", TopicName = "queue.created"},
            new() { EntityType = "queue", TopicName = "queue.deleted"},
            new() { EntityType = "queue", TopicName = "queue.updated"},

            new() { EntityType = "queueItem", TopicName = "queueItem.added"},
            new() { EntityType = "queueItem", TopicName = "queueItem.transactionStarted"},
            new() { EntityType = "queueItem", TopicName = "queueItem.transactionCompleted"},
            new() { EntityType = "queueItem", TopicName = "queueItem.transactionFailed"},
            new() { EntityType = "queueItem", TopicName = "queueItem.transactionAbandoned"},
            new() { EntityType = "queueItem", TopicName = "queueItem.deferred"},
            new() { EntityType = "queueItem", TopicName = "queueItem.deleted"},
            new() { EntityType = "queueItem", TopicName = "queueItem.retried"},
            new() { EntityType = "queueItem", TopicName = "queueItem.updated"},
            new() { EntityType = "queueItem", TopicName = "queueItem.reviewStatusChanged" },

            new() { EntityType = "machine", TopicName = "machine.created"},
            new() { EntityType = "machine", TopicName = "machine.updated"},
            new() { EntityType = "machine", TopicName = "machine.deleted"},
            new() { EntityType = "machine", TopicName = "machine.assigned"},
            new() { EntityType = "machine", TopicName = "machine.unassigned"},
            new() { EntityType = "machine", TopicName = "machineSession.status"},

            new() { EntityType = "folders", TopicName = "folders.create"},
            new() { EntityType = "folders", TopicName = "folders.update"},
            new() { EntityType = "folders", TopicName = "folders.delete"},

            new() { EntityType = "tenants", TopicName = "tenants.create"},
            new() { EntityType = "tenants", TopicName = "tenants.update"},
            new() { EntityType = "tenants", TopicName = "tenants.delete"},
        };
    }

    /// <summary>
    /// A single topic whose name ends in "changed" rather than naming a specific create, update or
    /// delete action.
    /// </summary>
    private static IEnumerable<LedgerTopic> CreateAuthorizationServiceTopic()
    {
        return new List<LedgerTopic>
        {
            new() { EntityType = "roleassignment", TopicName = "roleassignment.changed" },
        };
    }
}
