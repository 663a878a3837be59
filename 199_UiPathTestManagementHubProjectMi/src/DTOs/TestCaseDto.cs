/*
 * Maps one test case record between JSON and C# through Newtonsoft attributes, with each JSON key
 * spelled out in lowerCamelCase. Identifier and name strings carry a MaxLength of 255 and a
 * TrimPropertyValueConverter given the same 255, while the free-text fields have neither. Every
 * string starts as empty, so a key missing from the JSON leaves "" rather than null.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.JsonConverters;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn]
public class TestCaseDto : BaseDto
{
    [IntroducedIn]
    [JsonProperty("id")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string Id { get; set; } = string.Empty;

    [IntroducedIn]
    [JsonProperty("version")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string Version { get; set; } = string.Empty;

    [IntroducedIn]
    [JsonProperty("name")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// InputParams, like Description below, has no length attribute or converter, so MaxLength
    /// validation puts no cap on it and Newtonsoft reads it as a plain string.
    /// </summary>
    [IntroducedIn]
    [JsonProperty("inputParams")]
    public string InputParams { get; set; } = string.Empty;

    [IntroducedIn]
    [JsonProperty("description")]
    public string Description { get; set; } = string.Empty;

    [IntroducedIn]
    [JsonProperty("automationId")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string AutomationId { get; set; } = string.Empty;

    [IntroducedIn]
    [JsonProperty("automationTestCaseName")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string AutomationTestCaseName { get; set; } = string.Empty;

    [IntroducedIn]
    [JsonProperty("automationProjectName")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string AutomationProjectName { get; set; } = string.Empty;

    /// <summary>
    /// ForeignRef and ConnectorTestCaseId have no MaxLength or converter, unlike the other
    /// identifier-style fields above.
    /// </summary>
    [IntroducedIn]
    [JsonProperty("foreignRef")]
    public string ForeignRef { get; set; } = string.Empty;

    [IntroducedIn]
    [JsonProperty("connectorTestCaseId")]
    public string ConnectorTestCaseId { get; set; } = string.Empty;
}
