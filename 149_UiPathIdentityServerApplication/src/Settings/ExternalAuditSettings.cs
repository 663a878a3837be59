/*
 * Holds one flag for external auditing, off unless configured.
 */
namespace UiPath.IdentityServer.Application.Settings
{
    public class ExternalAuditSettings
    {
        public bool EnableExternalAudit { get; set; }
    }
}
