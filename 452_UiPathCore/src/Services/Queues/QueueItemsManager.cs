/*
 * Wraps the queue-items repository for item lookups, getting the next item for a robot, updates,
 * resubmission, batch insertion and archiving. Most methods forward straight to the repository.
 * The manager adds default include paths for lookups, a configured time limit for stale
 * in-progress items, and error logging on updates.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Core.Interfaces.Repositories;
using UiPath.Core.Model.Queues;
using Abp.Configuration;
using Abp.Timing;

namespace UiPath.Core.Services.Queues
{
    public class QueueItemsManager : EntityManager<UiQueueItem>
    {
        private const int IN_PROGRESS_MAX_TIME_MINUTES_DEF = 1440;
        private readonly IQueueItemsRepository _queueItemsRepository;

        public QueueItemsManager(IQueueItemsRepository queueItemsRepository, ISettingManager settingsManager)
            : base(queueItemsRepository)
        {
            // Reads the repository back from the base field mainRepo through the queue-items
            // interface, for the specialized calls below.
            _queueItemsRepository = mainRepo as IQueueItemsRepository;
        }

        public Task DeleteArchivedItems(DateTime maxDate, long queueDefId)
        {
            return _queueItemsRepository.DeleteArchivedItems(maxDate, queueDefId);
        }

        public IQueryable<UiQueueItem> FindAll()
        {
            return FindAll(new[] {"ProcessingException", "Robot"}, true);
        }

        public UiQueueItem GetById(long id)
        {
            // Loads Metadata and Robot with the item; use the overload below to choose other
            // include paths.
            return FindAll(new[] {"Metadata", "Robot"}).FirstOrDefault(qi => qi.Id == id); 
        }

        public UiQueueItem GetById(long id, string[] includePaths)
        {
            var query = FindAll(includePaths);
            return query.FirstOrDefault(qi => qi.Id == id);
        }

        public async Task<IEnumerable<UiQueueItem>> GetAncestors(long key)
        {
            return await _queueItemsRepository.GetAncestors(key);
        }

        public async Task<UiQueueItem> GetNextItem(UiQueueDefinition queueDef, Guid robotInstance)
        {
            return await _queueItemsRepository.GetNextItem(queueDef, robotInstance);
        }

        public async Task UpdateUncompletedItems()
        {
            // TryParse writes 0 when the setting is missing or not a number, so the guard below
            // covers those cases too.
            int inProgressMaxNumberOfMinutes = -1;
            int.TryParse(System.Configuration.ConfigurationManager.AppSettings["inProgressMaxNumberOfMinutes"],
                out inProgressMaxNumberOfMinutes);

            // Zero or negative values fall back to 1440 minutes, one day. For example, "abc"
            // parses to 0 and becomes 1440, while "90" stays 90.
            if (inProgressMaxNumberOfMinutes <= 0)
            {
                inProgressMaxNumberOfMinutes = IN_PROGRESS_MAX_TIME_MINUTES_DEF;
            }
            await _queueItemsRepository.UpdateUncompletedItems(inProgressMaxNumberOfMinutes);
        }

        public async Task UpdateItem(UiQueueItem item)
        {
            try
            {
                await _queueItemsRepository.UpdateItem(item);
            }
            catch (SqlException ex)
            {
                // Logs the full exception text, then rethrows with the original stack so that
                // callers still see the failure.
                Logger.Error(ex.ToString());
                throw;
            }
        }

        public async Task ResubmitItem(UiQueueItem item)
        {
            await _queueItemsRepository.ResubmitItem(item);
        }

        public void BatchInsert(IEnumerable<UiQueueItem> queueItems)
        {
            _queueItemsRepository.BatchInsert(queueItems);
        }

        public List<UiQueueItem> FindAllArchivable(int ageLimitInDays)
        {
            return _queueItemsRepository.FindAllArchivable(ageLimitInDays);
        }
    }
}
