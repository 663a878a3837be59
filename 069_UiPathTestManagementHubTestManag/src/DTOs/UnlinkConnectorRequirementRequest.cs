/*
 * Request naming, by id, the connector requirement to unlink.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class UnlinkConnectorRequirementRequest
{
    [JsonProperty("connectorRequirementId")]
    public Guid ConnectorRequirementId { get; set; }
}
