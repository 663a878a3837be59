/*
 * Command that carries a secret for a connector. The profile fills it from
 * ConnectorAuthorizationDto, which supplies only AuthSecret.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;

public class AuthorizeConnector : CommandBase
{
    [JsonProperty("connectorId")]
    public Guid ConnectorId { get; set; }

    [JsonProperty("authSecret")]
    public string AuthSecret { get; set; }
}
