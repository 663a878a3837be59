using System;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Models;

/// <summary>
/// The model of one workflow file, keyed by its path.
/// </summary>
[Serializable]
public class WorkflowModelDto
{
    public string Path { get; set; }
}
