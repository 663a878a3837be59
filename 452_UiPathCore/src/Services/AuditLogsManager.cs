/*
 * Keeps the audit-log entries in the repository, and adds new ones there. FindAll gives back a
 * query that can still be composed.
 */
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Abp.Auditing;
using UiPath.Core.Interfaces.Repositories;

namespace UiPath.Core.Services
{
    public class AuditLogsManager : DomainServiceBase
    {
        private readonly IUiPathRepository<AuditLog> _auditLogsRepository;

        public AuditLogsManager(IUiPathRepository<AuditLog> auditLogsRepository)
        {
            _auditLogsRepository = auditLogsRepository;
        }

        public IQueryable<AuditLog> FindAll()
        {
            return _auditLogsRepository.GetAll();
        }

        /// <summary>
        /// The returned task is the repository's own task, so callers must await it to see when the
        /// insert finishes.
        /// </summary>
        public Task<AuditLog> InsertAsync(AuditLog auditLog)
        {
            return _auditLogsRepository.InsertAsync(auditLog);
        }
    }
}
