/*
 * Reads and writes audit log records through the repository that is also passed to the base entity
 * manager. Queries name the User navigation for loading, and lookup by id goes through the base
 * class's GetInstanceAsync.
 */
using System.Linq;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.Audit;

namespace UiPath.Orchestrator.Core.Services.Audit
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
            return _auditLogsRepository.GetQuery(new[] { "User" }, true);
        }

        public long InsertAndGetId(UiAuditLog auditLog)
        {
            // Returns the generated key. Entities belonging to this log can carry that key as
            // their AuditLogId.
            return _auditLogsRepository.InsertAndGetId(auditLog);
        }

        /// <summary>
        /// The audit log with that id; throws NotFoundException for an unknown id.
        /// </summary>
        public Task<UiAuditLog> FindByIdAsync(long id)
        {
            return GetInstanceAsync(id);
        }

        public void Update(UiAuditLog auditLog)
        {
            _auditLogsRepository.Update(auditLog);
        }
    }
}
