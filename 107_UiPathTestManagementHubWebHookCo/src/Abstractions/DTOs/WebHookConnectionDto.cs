using UiPath.TestManagementHub.WebHook.Connector.Domain;

namespace UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;

public class WebHookConnectionDto
{
    public Guid Id { get; set; }
    public string PayloadUrl { get; set; }
    public string Secret { get; set; }
    public WebHookAuthenticationHeader AuthenticationHeaderType { get; set; }
    public Guid TmProjectId { get; set; }
    public bool AllowInsecureSsl { get; set; }
    public bool SupportsDefectStats { get; set; }
    public EventTypes EventTypes { get; set; }
    public string Token { get; set; }
    public Guid TenantId { get; set; }
}
