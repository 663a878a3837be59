/*
 * Holds the fields for creating a requirement inside a project and container, optionally linked to
 * an outside item through a foreign reference and a connector id.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class CreateRequirementRequest : IProjectAware
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("projectId")]
    public Guid ProjectId { get; set; }
    
    [JsonProperty("containerId")]
    public Guid ContainerId { get; set; }
    
    [JsonProperty("foreignReference")]
    public string ForeignReference { get; set; }
    
    /// <summary>
    /// The type is non-nullable, so an omitted key leaves the type's default rather than null.
    /// </summary>
    [JsonProperty("connectorRequirementId")]
    public Guid ConnectorRequirementId { get; set; }
}
