/*
 * Repository wrapper for audit log entity rows. FindAll returns an unfiltered queryable, and
 * BulkInsert hands a whole batch to the repository's BatchInsert instead of inserting the rows one
 * at a time.
 */
using System.Collections.Generic;
using System.Linq;
using Abp.Domain.Repositories;
using Castle.Core.Logging;
using Newtonsoft.Json;
using UiPath.Core.Enums;
using UiPath.Core.Extensions;
using UiPath.Core.Interfaces.Repositories;
using UiPath.Core.Model.Audit;

namespace UiPath.Core.Services.Audit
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
        /// The sequence is passed through unchanged; nothing is validated or enumerated here.
        /// </summary>
        public void BulkInsert(IEnumerable<UiAuditLogEntity> entities)
        {
            _auditLogEntitiesRepository.BatchInsert(entities);
        }

    }
}
