/*
 * JSON shape of a test case with its project, key, input parameters and an optional link to an
 * automation; most members are virtual, so a subclass can override them.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Studio.Abstractions.DTOs;

public class StudioTestCaseDto
{
    [JsonProperty("id")]
    public Guid Id { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }

    [JsonProperty("description")]
    public string? Description { get; set; }

    [JsonProperty("projectId")]
    public virtual Guid ProjectId { get; set; }

    [JsonProperty("objKey")]
    public virtual string? ObjKey { get; set; }

    /// <summary>
    /// No name is given, so Newtonsoft writes the property name Version as it stands rather than in
    /// camelCase like its neighbours.
    /// </summary>
    [JsonProperty]
    public string? Version { get; set; }

    [JsonProperty("inputParams")]
    public virtual string? InputParams { get; set; }

    [JsonProperty("automationId")]
    public virtual Guid? AutomationId { get; set; }

    [JsonProperty("automationTestCaseName")]
    public virtual string? AutomationTestCaseName { get; set; }

    [JsonProperty("automationProjectName")]
    public virtual string? AutomationProjectName { get; set; }
}
