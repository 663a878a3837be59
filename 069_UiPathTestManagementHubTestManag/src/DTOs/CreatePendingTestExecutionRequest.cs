/*
 * Asks to create an execution in a pending state, with a name, a description and a source.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class CreatePendingTestExecutionRequest
{
    [JsonProperty("name")] public string Name { get; set; }

    [JsonProperty("description")] public string Description { get; set; }

    /// <summary>
    /// The initializer gives TestManager when the key is absent. DefaultValue only matters if the
    /// serializer settings use default-value handling.
    /// </summary>
    [JsonProperty("source")] [DefaultValue(Source.TestManager)] public Source Source { get; set; } = Source.TestManager;
}
