namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

/// <summary>
/// A behavior that, when a designer opens, publishes a service into the designer's editing context.
/// </summary>
public interface IDesignerContextServiceBehavior : ICustomDesignerBehavior<object>
{
}
