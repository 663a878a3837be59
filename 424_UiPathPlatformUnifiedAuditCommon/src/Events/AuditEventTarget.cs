/*
 * Names one target under a source and lists its event types, starting from an empty list.
 */
using System.Collections.Generic;

namespace UiPath.Platform.UnifiedAudit.Common.Core.Events;

public class AuditEventTarget
{
    public string Name { get; set; }

    public List<AuditEventType> EventTypes { get; set; } = new List<AuditEventType>();
}
