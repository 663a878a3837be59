/*
 * Project-aware command that creates a Redmine connection. Its properties carry no explicit JSON
 * names, so Json.NET reads and writes them under their property names as written. Unlike the
 * configuration commands, both tracker fields here are plain strings rather than tracker objects.
 */
namespace UiPath.TestManagementHub.Redmine.Connector.Payloads.Commands;

using System;

using Newtonsoft.Json;

using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;

public class CreateRedmineConnection : BaseProjectAwareCommand
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public string ServerUrl { get; set; }

    [JsonProperty]
    public string Username { get; set; }

    [JsonProperty]
    public string Password { get; set; }

    [JsonProperty]
    public string ProjectIdentifier { get; set; }

    [JsonProperty]
    public string Token { get; set; }

    [JsonProperty]
    public string DefectType { get; set; }

    [JsonProperty]
    public string RequirementType { get; set; }

    [JsonProperty]
    public int PollingInterval { get; set; }
}
