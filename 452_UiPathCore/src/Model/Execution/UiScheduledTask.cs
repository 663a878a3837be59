/*
 * Audited entity that links a UiRelease to a string job key.
 */
using Abp.Domain.Entities.Auditing;

namespace UiPath.Core.Model.Execution
{
    public class UiScheduledTask : AuditedEntity
    {
        public UiRelease Release { get; set; }

        public string JobKey { get; set; }
    }
}
