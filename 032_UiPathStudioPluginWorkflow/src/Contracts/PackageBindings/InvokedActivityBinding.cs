namespace UiPath.Studio.Plugin.Workflow.Contracts.PackageBindings;

/// <summary>
/// An activity that invokes another workflow, and the workflow file whose bindings it carries.
/// </summary>
public record InvokedActivityBinding(string ActivityId, string WorkflowPath);
