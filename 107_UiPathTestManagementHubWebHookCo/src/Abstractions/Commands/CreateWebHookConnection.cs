/*
 * Carries the settings for creating a webhook connection on top of the project-aware base command:
 * endpoint URL, secret and header type, two on/off switches as bools, subscribed event types and a
 * token.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.WebHook.Connector.Domain;

namespace UiPath.TestManagementHub.WebHook.Connector.Abstractions.Commands;

public class CreateWebHookConnection: BaseProjectAwareCommand
{
    public Guid Id { get; set; }

    public string PayloadUrl { get; set; }
    public string Secret { get; set; }
    public WebHookAuthenticationHeader AuthenticationHeaderType { get; set; }
    public bool AllowInsecureSsl { get; set; }
    public bool SupportsDefectStats { get; set; }
    /// <summary>
    /// A flags value, so Defect and Execution can be combined.
    /// </summary>
    public EventTypes EventTypes { get; set; }
    public string Token { get; set; }
}
