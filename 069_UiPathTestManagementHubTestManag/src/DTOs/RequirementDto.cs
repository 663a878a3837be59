/*
 * Requirement data within a project and container, with an object key, a foreign reference and a
 * connector requirement id.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class RequirementDto : BaseDto
{
    [JsonProperty("projectId")]
    public Guid ProjectId { get; set; }

    [JsonProperty("objKey")]
    public string ObjKey { get; set; }
    
    [JsonProperty("containerId")]
    public Guid ContainerId { get; set; }
    
    [JsonProperty("foreignReference")]
    public string ForeignReference { get; set; }
    
    /// <summary>
    /// The type is non-nullable, so an omitted connectorRequirementId leaves the Guid default
    /// rather than null.
    /// </summary>
    [JsonProperty("connectorRequirementId")]
    public Guid ConnectorRequirementId { get; set; }
}
