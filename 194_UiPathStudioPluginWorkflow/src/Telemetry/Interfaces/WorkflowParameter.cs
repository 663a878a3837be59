namespace UiPath.Studio.Plugin.Workflow.Telemetry.Interfaces;

/// <summary>One property of a telemetry event: its name and its value.</summary>
[Serializable]
public sealed class WorkflowParameter
{
    public string PropertyName { get; set; }

    public string PropertyValue { get; set; }
}
