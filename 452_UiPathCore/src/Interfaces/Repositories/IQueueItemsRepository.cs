/*
 * Queue item repository, transient in dependency injection. It adds taking the next item for a
 * queue definition and robot instance, updating or resubmitting items, reading an item's
 * ancestors, updating uncompleted items against a maximum in-progress time, and finding or
 * deleting archived items.
 */
using System;
using System.Threading.Tasks;
using UiPath.Core.Model.Queues;
using Abp.Dependency;
using System.Collections.Generic;

namespace UiPath.Core.Interfaces.Repositories
{
    public interface IQueueItemsRepository : IUiPathRepository<UiQueueItem>, ITransientDependency
    {
        Task<UiQueueItem> GetNextItem(UiQueueDefinition uiQueueDef, Guid robotInstance);

        Task UpdateItem(UiQueueItem item);

        Task ResubmitItem(UiQueueItem item);

        Task<IEnumerable<UiQueueItem>> GetAncestors(long queueItemId);

        Task UpdateUncompletedItems(int inProgressMaxTime);

        List<UiQueueItem> FindAllArchivable(int ageLimitInDays);

        Task DeleteArchivedItems(DateTime maxDate, long queueDefId);
    }
}
