/*
 * Queries comments attached to queue items, either for one item or for the items returned by the
 * repository's GetAncestors. Every query starts from FindAll, which calls the base FindAll with a
 * null filter and true. Results stay IQueryable, so callers can add filters, and nothing is read
 * until the result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Core.Interfaces.Repositories;
using UiPath.Core.Model.Queues;

namespace UiPath.Core.Services.Queues
{
    public class QueueItemCommentsManager : EntityManager<UiQueueItemComment>
    {
        private readonly IQueueItemsRepository _queueItemsRepository;

        public QueueItemCommentsManager(IUiPathRepository<UiQueueItemComment> queueItemCommentsRepository, IQueueItemsRepository queueItemsRepository) : base(queueItemCommentsRepository)
        {
            _queueItemsRepository = queueItemsRepository;
        }

        public IQueryable<UiQueueItemComment> FindAll()
        {
            return base.FindAll(null, true);
        }

        public async Task<IQueryable<UiQueueItemComment>> FindByQueueItemAsync(long queueItemId, bool recursive = false)
        {
            IEnumerable<long> queueItemIds;
            if (recursive)
            {
                // In recursive mode the ids come from GetAncestors, so the comments returned
                // depend on which items that call returns.
                var items = await _queueItemsRepository.GetAncestors(queueItemId);
                queueItemIds = items.Select(i => i.Id);
            }
            else
            {
                queueItemIds = new List<long> { queueItemId };
            }

            // The filter stays deferred; the id list is captured and used when the caller runs the
            // query.
            return FindAll().Where(c => queueItemIds.Contains(c.QueueItemId));
        }

        public UiQueueItemComment GetById(long id)
        {
            // Returns null when no comment has this id.
            return FindAll().FirstOrDefault(qic => qic.Id == id);
        }
    }
}
