/*
 * Request body holding one camelCase authSecret value for AuthorizeConnector.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;

public class ConnectorAuthorizationDto
{
    [JsonProperty("authSecret")]
    public string AuthSecret { get; set; }
}
