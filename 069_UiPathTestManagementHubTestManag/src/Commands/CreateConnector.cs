/*
 * Command creating a connector of a named type inside a project, together with its capabilities,
 * and implementing IProjectAware through its ProjectId property.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Connectors.ConnectorContract;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateConnector : BaseEntityCommand, IProjectAware
{
    [JsonProperty("type")]
    public string Type { get; set; }

    [JsonProperty("projectId")]
    public Guid ProjectId { get; set; }

    [JsonProperty("capabilities")]
    public Capabilities Capabilities { get; set; }
}
