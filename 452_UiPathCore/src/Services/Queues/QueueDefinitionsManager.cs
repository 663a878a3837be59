/*
 * Manages queue definitions on top of the shared entity manager, adding name rules and a
 * statistics seed. Creation and update both first reject a name already held by another
 * definition. Creation then writes a zero-valued "All" processing record for the new queue id, so
 * reports have a starting row. Deletion removes a definition only when one is found.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.UI;
using UiPath.Core.Interfaces.Repositories;
using UiPath.Core.Model.Queues;
using UiPath.Core.Resources;

namespace UiPath.Core.Services.Queues
{
    public class QueueDefinitionsManager : EntityManager<UiQueueDefinition>
    {
        private readonly IQueueProcessingRecordsRepository _queueProcessingRecordsRepository;

        public QueueDefinitionsManager(
            IUiPathRepository<UiQueueDefinition> queueDefinitionsRepository, 
            IQueueProcessingRecordsRepository queueProcessingRecordsRepository)
            : base(queueDefinitionsRepository)
        {
            _queueProcessingRecordsRepository = queueProcessingRecordsRepository;
        }

        public UiQueueDefinition GetByName(string name)
        {
            // Lowercases both sides, so "Invoices" finds a definition named "invoices"; returns
            // null when none matches.
            var query = mainRepo.FirstOrDefault(q => q.Name.ToLower() == name.ToLower());
            return query;
        }


        // Queue queueDef functions:
        public override async Task<long> CreateAsync(UiQueueDefinition entity)
        {
            // Id 0 is passed because a new entity has no id yet, so every existing definition with
            // this name counts as a clash.
            await CheckUniqueDefinitionName(entity.Name, 0);
            var queueId = await base.CreateAsync(entity);

            // Runs after base.CreateAsync because the record needs the queue id that call returns.
            await CreateQueueProcessingStatusAll(queueId);
            return queueId;
        }

        public override async Task UpdateAsync(UiQueueDefinition entity)
        {
            // Passing the entity's own id excludes it from the check, so saving a definition
            // without renaming it does not fail.
            await CheckUniqueDefinitionName(entity.Name, entity.Id);
            await base.UpdateAsync(entity);
        }

        public override async Task DeleteAsync(long queueId)
        {
            // An id with no matching definition is a no-op rather than an error.
            var queueDef = GetInstance(q => q.Id == queueId);
            if (queueDef != null)
            {
                await mainRepo.DeleteAsync(queueDef);
            }
        }


        /// <summary>
        /// Create a Queue Processing Record.
        /// It is used to retrieve statistics reports per queue and for the overall queue statistics.
        /// </summary>
        /// <param name="queueId"></param>
        /// <returns></returns>
        private async Task CreateQueueProcessingStatusAll(long queueId)
        {
            // Timestamped with Abp's Clock, so the time follows the configured clock provider.
            var record = new UiQueueProcessingRecord
            {
                QueueDefinitionId = queueId,
                ProcessingTime = Abp.Timing.Clock.Now,
                // No of Items to have similar format AveragesReports functions
                ReportType = ReportingUnit.All,

                // Number of items = 0
                NumberOfApplicationExceptions = 0,
                NumberOfBusinessExceptions = 0,
                NumberOfSuccessfulTransactions = 0,
                NumberOfRetriedItems = 0,

                // Average Processing Time = 0
                ApplicationExceptionsProcessingTime = 0,
                BusinessExceptionsProcessingTime = 0,
                SuccessfulTransactionsProcessingTime = 0
            };
            await _queueProcessingRecordsRepository.InsertAsync(record);
        }

        /// <summary>
        /// Check all the queue defs definitions to not have the same name
        /// </summary>
        /// <param name="queueDefinitionName"></param>
        /// <param name="currentId"></param>
        private async Task CheckUniqueDefinitionName(string queueDefinitionName, long currentId)
        {
            // Any other definition holding this exact name makes the count positive and raises a
            // localized, user-facing error that names the duplicate.
            var queueDefinitionsWithSameName = await mainRepo.GetAllListAsync(a => a.Id != currentId && a.Name == queueDefinitionName);
            if (queueDefinitionsWithSameName.Count > 0)
            {
                throw new UserFriendlyException(L(ErrorMessages.NameAlreadyUsed, queueDefinitionName));
            }
        }
    }
}
