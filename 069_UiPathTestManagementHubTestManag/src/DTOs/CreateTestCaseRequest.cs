/*
 * Holds the fields for creating a test case in a project and container, with optional input
 * parameters, an automation link and external references.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class CreateTestCaseRequest : IProjectAware
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    /// <summary>
    /// The virtual members let a subclass redeclare them, JSON attributes included.
    /// </summary>
    [JsonProperty("projectId")]
    public virtual Guid ProjectId { get; set; }

    /// <summary>
    /// This attribute is bare, so the key follows the property name, unlike the explicit lowerCamel
    /// names around it.
    /// </summary>
    [JsonProperty]
    public string Version { get; set; }

    [JsonProperty("inputParams")]
    public virtual string InputParams { get; set; }

    [JsonProperty("automationId")]
    public virtual Guid? AutomationId { get; set; }
    
    [JsonProperty("containerId")]
    public virtual Guid ContainerId { get; set; }
    
    [JsonProperty("foreignReference")]
    public virtual string ForeignReference { get; set; }
    
    /// <summary>
    /// The type is nullable, so an omitted connector id stays null rather than taking a Guid
    /// default.
    /// </summary>
    [JsonProperty("connectorTestCaseId")]
    public virtual Guid? ConnectorTestCaseId { get; set; }
}
