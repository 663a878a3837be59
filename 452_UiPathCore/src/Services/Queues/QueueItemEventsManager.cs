/*
 * Records and queries the audit trail of actions on queue items. CreateFromItemAsync copies an
 * item's tenant, organization unit, status, review status and reviewer into a new event, stamps it
 * with Clock.Now and the session user, and saves it. The query methods filter events by one queue
 * item or by the items from GetAncestors, starting from FindAll with a null filter and true.
 */
using Abp.Runtime.Session;
using Abp.Timing;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Core.Enums;
using UiPath.Core.Interfaces.Repositories;
using UiPath.Core.Model.Queues;

namespace UiPath.Core.Services.Queues
{
    public class QueueItemEventsManager : EntityManager<UiQueueItemEvent>
    {
        private readonly IAbpSession _session;
        private readonly IQueueItemsRepository _queueItemsRepository;

        public QueueItemEventsManager(IUiPathRepository<UiQueueItemEvent> queueItemEventsRepository,
            IQueueItemsRepository queueItemsRepository,
            IAbpSession session)
            : base(queueItemEventsRepository)
        {
            _session = session;
            _queueItemsRepository = queueItemsRepository;
        }

        public async Task<UiQueueItemEvent> CreateFromItemAsync(UiQueueItem item, QueueItemAction action)
        {
            // A null item creates nothing and returns null.
            if (item == null)
            {
                return null;
            }

            // This requires a signed-in session: when UserId has no value, reading .Value throws
            // InvalidOperationException and no event is saved.
            var ev = new UiQueueItemEvent
            {
                TenantId = item.TenantId,
                OrganizationUnitId = item.OrganizationUnitId,
                QueueItemId = item.Id,
                TimeStamp = Clock.Now,
                Action = action,
                UserId = _session.UserId.Value,
                Status = item.Status,
                ReviewStatus = item.ReviewStatus,
                ReviewerUserId = item.ReviewerUserId,
            };

            // The same instance that was passed to CreateAsync is returned to the caller.
            await CreateAsync(ev);
            return ev;
        }

        public IQueryable<UiQueueItemEvent> FindAll()
        {
            return base.FindAll(null, true);
        }

        public async Task<IQueryable<UiQueueItemEvent>> FindByQueueItemAsync(long queueItemId, bool recursive = false)
        {
            IEnumerable<long> queueItemIds;
            if (recursive)
            {
                var items = await _queueItemsRepository.GetAncestors(queueItemId);
                queueItemIds = items.Select(i => i.Id);
            }
            else
            {
                queueItemIds = new List<long> { queueItemId };
            }

            // The filter stays deferred until the caller enumerates the result.
            return FindAll().Where(e => queueItemIds.Contains(e.QueueItemId));
        }

        public UiQueueItemEvent GetById(long id)
        {
            // Returns null when no event has this id.
            return FindAll().FirstOrDefault(qie => qie.Id == id);
        }
    }
}
