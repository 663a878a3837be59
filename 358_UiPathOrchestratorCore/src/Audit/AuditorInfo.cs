/*
 * Extends the Abp audit record with the component, action, version, entity id and display name of
 * an audited change, plus three boolean flags.
 */
using Abp.Auditing; 
using UiPath.Orchestrator.DataContracts; 

namespace UiPath.Orchestrator.Core.Audit
{
    public class AuditorInfo : AuditInfo
    {
        public AuditComponent Component { get; set; }
        public AuditAction Action { get; set; }
        public AuditVersion Version { get; set; }
        public string DisplayName { get; set; }
        public long? EntityId { get; set; }
        public long? Id { get; set; }
        public bool PersistWithoutChanges { get; set; }
        public bool IsGloballyVisible { get; set; }
        public bool UseEntityTenantId { get; set; }
    }
}
