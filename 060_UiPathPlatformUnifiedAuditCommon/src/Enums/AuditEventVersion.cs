/*
 * Numbers audit event versions from one, so the default zero has no named member.
 */
namespace UiPath.Platform.UnifiedAudit.Common.EntityFrameworkCore.Enums;

public enum AuditEventVersion
{
    V1 = 1
}
