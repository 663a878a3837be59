using System;

namespace UiPath.Studio.Plugin.Workflow.Contracts.WorkflowHandling;

/// <summary>
/// An argument to add to a workflow: its name and type.
/// </summary>
public class WorkflowArgumentAddRequest
{
    public string Name { get; set; }

    public Type Type { get; set; }
}
