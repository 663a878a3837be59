/*
 * Removes queue retention settings when a queue definition or bucket is about to be deleted, so no
 * setting keeps pointing at a removed entity. One handler serves both event types and is
 * registered as a singleton. The two methods only mark settings for removal on the _database sets
 * and never save, so the removals take effect only when that context is saved.
 */
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Events.Bus.Entities;
using Abp.Events.Bus.Handlers;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Model.Blobs;
using UiPath.Orchestrator.Core.Model.Queues;

namespace UiPath.Orchestrator.Retention.Queues
{
    internal class QueueArchivingEventHandler : ISingletonDependency,
        IAsyncEventHandler<EntityDeletingEventData<UiQueueDefinition>>,
        IAsyncEventHandler<EntityDeletingEventData<UiBucket>>
    {
        private readonly IQueueRetentionTables _database;

        public QueueArchivingEventHandler(IQueueRetentionTables database)
        {
            _database = database;
        }

        public async Task HandleEventAsync(EntityDeletingEventData<UiQueueDefinition> eventData)
        {
            // SingleOrDefaultAsync allows at most one setting per queue definition and throws if
            // several match.
            var retention = await _database.QueueRetentionSettings.SingleOrDefaultAsync(x => x.QueueDefinitionId == eventData.Entity.Id);

            if (retention != null)
            {
                _database.QueueRetentionSettings.Remove(retention);
            }
        }

        public async Task HandleEventAsync(EntityDeletingEventData<UiBucket> eventData)
        {
            // A bucket can be referenced by many queue settings, so every match is loaded and
            // removed.
            var retentions = await _database.QueueRetentionSettings.Where(x => x.BucketId == eventData.Entity.Id).ToListAsync();

            foreach (var retention in retentions)
            {
                _database.QueueRetentionSettings.Remove(retention);
            }
        }
    }
}
