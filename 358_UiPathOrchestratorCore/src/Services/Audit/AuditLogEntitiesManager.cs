/*
 * Gives access to stored audit log entities: querying all of them or only those of one log, and
 * inserting one entity or many. Every call goes straight to the repository, which is also handed
 * to the base entity manager.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Interfaces.Model;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.Audit;

namespace UiPath.Orchestrator.Core.Services.Audit
{
    public class AuditLogEntitiesManager : EntityManager<UiAuditLogEntity>
    {
        private readonly IUiPathRepository<UiAuditLogEntity> _auditLogEntitiesRepository;
        
        public AuditLogEntitiesManager(IUiPathRepository<UiAuditLogEntity> auditLogEntitiesRepository)
            : base(auditLogEntitiesRepository)
        {
            _auditLogEntitiesRepository = auditLogEntitiesRepository;
        }

        public IQueryable<UiAuditLogEntity> FindAll()
        {
            return _auditLogEntitiesRepository.GetAll();
        }

        /// <summary>
        /// The entities of one audit log, each with its log loaded.
        /// </summary>
        public IQueryable<UiAuditLogEntity> FindAll(UiAuditLog auditLog)
        {
            // The filter compares the foreign key AuditLogId with auditLog.Id, so the log passed
            // in only needs its Id set. Its other fields are not read.
            return _auditLogEntitiesRepository.GetQuery(new[] { nameof(UiAuditLogEntity.AuditLog) }).Where(x => x.AuditLogId == auditLog.Id);
        }

        public Task BulkInsertAsync(IEnumerable<UiAuditLogEntity> entities)
        {
            // Many entities go through the bulk insert with the AutoIdNonAudited option. A single
            // entity uses the ordinary InsertAsync below.
            return _auditLogEntitiesRepository.BulkInsertAsync(entities, BulkInsertOperationOptions.AutoIdNonAudited);
        }

        public Task InsertAsync(UiAuditLogEntity entity)
        {
            return _auditLogEntitiesRepository.InsertAsync(entity);
        }
    }
}
