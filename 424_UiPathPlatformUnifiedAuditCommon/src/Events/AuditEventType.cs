/*
 * Describes one audit event type, with an optional version.
 */
namespace UiPath.Platform.UnifiedAudit.Common.Core.Events;

public class AuditEventType
{
    public string Name { get; set; }

    public string Description { get; set; }

    public int? Version { get; set; }

    /// <summary>
    /// Appends the version when set, so Name "Login" with Version 2 gives "Login.2", and with no
    /// Version gives "Login".
    /// </summary>
    public string Type => Version.HasValue ? $"{Name}.{Version}" : Name;
}
