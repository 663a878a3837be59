/*
 * Names one audit event source and holds the targets it reports on. The target list starts empty
 * rather than null.
 */
using System.Collections.Generic;

namespace UiPath.Platform.UnifiedAudit.Common.Core.Events;

public class AuditEventSource
{
    public string Name { get; set; }

    public List<AuditEventTarget> EventTargets { get; set; } = new List<AuditEventTarget>();
}
