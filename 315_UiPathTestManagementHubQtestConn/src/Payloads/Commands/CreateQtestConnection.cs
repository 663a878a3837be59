/*
 * Command describing a new qTest connection, with its server, credentials, project, token and
 * field-type settings. The profile builds it from ConnectorCreated and maps it onto
 * QtestConnectionEntity.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;

namespace UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;

public class CreateQtestConnection : BaseProjectAwareCommand
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public string ServerUrl { get; set; }

    [JsonProperty]
    public string Username { get; set; }

    [JsonProperty]
    public string Password { get; set; }

    /// <summary>
    /// This string project id is separate from the inherited TmProjectId. The entity's copy is
    /// later turned into an int for QtestConnectionDto.
    /// </summary>
    [JsonProperty]
    public string ProjectId { get; set; }

    [JsonProperty]
    public string Token { get; set; }

    [JsonProperty]
    public string DefectType { get; set; }

    [JsonProperty]
    public string RequirementTypes { get; set; }
}
