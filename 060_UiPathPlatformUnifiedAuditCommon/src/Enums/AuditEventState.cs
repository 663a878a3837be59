/*
 * Names two audit event states; New is zero, so it is the enum's default value.
 */
namespace UiPath.Platform.UnifiedAudit.Common.EntityFrameworkCore.Enums;

public enum AuditEventState
{
    New = 0,
    Transferred = 1
}
