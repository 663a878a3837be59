namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

/// <summary>
/// Something that hands out services by their type: a workflow designer gives the services of
/// its editing context (its breakpoints, its variables, ...); null when it has none of the type.
/// </summary>
public interface IServiceContainer
{
    T GetService<T>() where T : class;
}
