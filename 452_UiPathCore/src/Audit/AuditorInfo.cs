/*
 * Extends Abp's AuditInfo with the audit component, action, version, display name and ids, plus a
 * flag for persisting entries without changes.
 */
using Abp.Auditing;
using UiPath.Core.Enums;

namespace UiPath.Core.Audit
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
    }
}
