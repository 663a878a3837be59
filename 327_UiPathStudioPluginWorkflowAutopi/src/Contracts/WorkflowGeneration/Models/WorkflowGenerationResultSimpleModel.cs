/*
 * Holds a workflow generation result whose JSON "result" field maps to LmYaml.
 */
using Newtonsoft.Json;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.WorkflowGeneration.Models;

[Serializable]
public record WorkflowGenerationResultSimpleModel
{
    [JsonProperty(PropertyName =  "result")]
    public string LmYaml { get; set; }
}
