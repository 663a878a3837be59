using UiPath.Orchestrator.Core.Model.Audit;

namespace UiPath.Orchestrator.Core.Audit.Configuration
{
    public partial class AuditorConfiguration
    {
        /// <summary>
        /// The audit configuration of the components and entity types. No audit component is named
        /// in this version's sources, so none is configured here; the audit log's own rows are
        /// never audited.
        /// </summary>
        private static void LoadConfiguration()
        {
            IgnoreTypes(typeof(UiAuditLog), typeof(UiAuditLogEntity));
        }
    }
}
