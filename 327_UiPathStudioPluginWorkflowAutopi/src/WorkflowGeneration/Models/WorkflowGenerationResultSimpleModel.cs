/*
 * Maps the service's JSON "result" field onto LmYaml, which may be null.
 */
using Newtonsoft.Json;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowGeneration.Models;

[Serializable]
public record WorkflowGenerationResultSimpleModel
{
    [JsonProperty("result")] public string? LmYaml { get; set; }
}
