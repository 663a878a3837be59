using System.Activities.Presentation.Services;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

/// <summary>
/// Which behaviors a workflow designer runs: when it opens, for the services it publishes into its
/// editing context, and before and after each model change. Each list holds the behaviors that
/// other parts registered under the list's property name in the behavior repository; derived
/// configurations add their own.
/// </summary>
public class DefaultDesignerConfiguration : IDesignerConfiguration
{
    private readonly RequestAddActivitySearchBehavior _requestAddActivitySearchBehavior;
    private readonly IDesignerConfigurationBehaviorRepository _behaviorRepository;
    private bool _disposed;

    public DefaultDesignerConfiguration(
        RequestAddActivitySearchBehavior requestAddActivitySearchBehavior,
        IDesignerConfigurationBehaviorRepository behaviorRepository,
        IDispatcherService dispatcherService)
    {
        _requestAddActivitySearchBehavior = requestAddActivitySearchBehavior;
        _behaviorRepository = behaviorRepository;
        DispatcherService = dispatcherService;
    }

    protected IDispatcherService DispatcherService { get; }

    /// <summary>The add-activity search comes first, then the registered ones.</summary>
    public virtual IEnumerable<IDesignerContextServiceBehavior> DesignerContextService_Behaviors
    {
        get
        {
            if (_requestAddActivitySearchBehavior != null)
            {
                yield return _requestAddActivitySearchBehavior;
            }
            foreach (var behavior in Registered<IDesignerContextServiceBehavior>())
            {
                yield return behavior;
            }
        }
    }

    public virtual IEnumerable<IDesignerInitializationBehavior> DesignerInitialization_Behaviors
        => Registered<IDesignerInitializationBehavior>();

    public virtual IEnumerable<ICustomDesignerBehavior<ModelChangedEventArgs>> Pre_ModelService_ModelChanged_Behaviors
        => Registered<ICustomDesignerBehavior<ModelChangedEventArgs>>();

    public virtual IEnumerable<ICustomDesignerBehavior<ModelChangedEventArgs>> Post_ModelService_ModelChanged_Behaviors
        => Registered<ICustomDesignerBehavior<ModelChangedEventArgs>>();

    public virtual IEnumerable<ICustomDesignerBehavior<System.Windows.DragEventArgs>> WorkflowDesigner_DropBehaviors
        => Registered<ICustomDesignerBehavior<System.Windows.DragEventArgs>>();

    public virtual IEnumerable<ICustomDesignerBehavior<System.Windows.DragEventArgs>> WorkflowDesigner_DragEnterBehaviors
        => Registered<ICustomDesignerBehavior<System.Windows.DragEventArgs>>();

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        _disposed = true;
    }

    /// <summary>
    /// The behaviors made by the factories registered under the calling property's name; a
    /// factory that makes something of another kind is skipped.
    /// </summary>
    private IEnumerable<T> Registered<T>([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
        if (_disposed || _behaviorRepository == null)
        {
            return Enumerable.Empty<T>();
        }
        return _behaviorRepository.EnumerateBehaviorFactories(propertyName).Select(factory => factory()).OfType<T>();
    }
}
