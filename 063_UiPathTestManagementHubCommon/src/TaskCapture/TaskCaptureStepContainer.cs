/*
 * Deserialization shape for a TaskCapture step list: a container of steps, each holding an id and
 * a list of variables with an id, a name and a string value.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.TaskCapture;

public class TaskCaptureStepContainer
{
    [JsonProperty("steps")]
    public List<TaskCaptureStep> Steps { get; set; }
}

public class TaskCaptureStep
{
    [JsonProperty("id")] 
    public Guid Id { get; set; }

    [JsonProperty("variables")] 
    public List<TaskCaptureVariable> Variables { get; set; }
}

public class TaskCaptureVariable
{
    [JsonProperty("id")]
    public Guid Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("value")]
    public string Value { get; set; }
}
