namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

/// <summary>
/// Publishes the service that a derived behavior names into the editing context of each designer
/// it runs on; a context that already has that service keeps its own.
/// </summary>
public abstract class DesignerContextServiceBehavior : IDesignerContextServiceBehavior
{
    public void Execute(IDesignerOwner designerOwner, object contextObject)
    {
        var services = designerOwner?.GetDesignerView()?.Context?.Services;
        if (services == null)
        {
            return;
        }
        var (serviceType, instance) = GetServiceDefinition(designerOwner);
        if (serviceType != null && instance != null && !services.Contains(serviceType))
        {
            services.Publish(serviceType, instance);
        }
    }

    protected abstract (Type, object) GetServiceDefinition(IDesignerOwner designerOwner);
}
