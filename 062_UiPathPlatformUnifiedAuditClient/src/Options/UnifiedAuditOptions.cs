/*
 * Settings class with one flag, DisableAudit, for switching auditing off.
 */
namespace UiPath.Platform.UnifiedAudit.Client.Api.Options;

public class UnifiedAuditOptions
{
    public bool DisableAudit { get; set; }
}
