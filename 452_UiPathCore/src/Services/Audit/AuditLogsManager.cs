/*
 * Repository wrapper for audit logs. FindAll builds a query that includes each log's User,
 * InsertAndGetId returns the key of the new row, and Update saves changes to an existing log.
 */
using Abp.Domain.Repositories;
using System.Linq;
using Castle.Core.Logging;
using Newtonsoft.Json;
using UiPath.Core.Interfaces.Repositories;
using UiPath.Core.Model.Audit;

namespace UiPath.Core.Services.Audit
{
    public class AuditLogsManager : EntityManager<UiAuditLog>
    {
        private readonly IUiPathRepository<UiAuditLog> _auditLogsRepository;

        public AuditLogsManager(IUiPathRepository<UiAuditLog> auditLogsRepository) 
            : base(auditLogsRepository)
        {
            _auditLogsRepository = auditLogsRepository;
        }

        public IQueryable<UiAuditLog> FindAll()
        {
            // The "User" navigation is requested so each log comes with its user; the query stays
            // unexecuted until the caller filters and enumerates it.
            return _auditLogsRepository.GetQuery(new[] { "User" }, true);
        }

        /// <summary>
        /// Insterts a new audit log into the database and returns its id
        /// </summary>
        /// <param name="auditLog"></param>
        /// <returns></returns>
        public long InsertAndGetId(UiAuditLog auditLog)
        {
            return _auditLogsRepository.InsertAndGetId(auditLog);
        }

        /// <summary>
        /// Will update the given audit log in the database
        /// </summary>
        /// <param name="auditLog"></param>
        public void Update(UiAuditLog auditLog)
        {
            _auditLogsRepository.Update(auditLog);
        }
        

    }
}
