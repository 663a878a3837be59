/*
 * Audited entity tying a scheduled task to an optional release and job key.
 */
using Abp.Domain.Entities.Auditing;

namespace UiPath.Orchestrator.Core.Model.Execution;

public class UiScheduledTask : AuditedEntity
{
    public UiRelease? Release { get; set; }

    public string? JobKey { get; set; }
}
