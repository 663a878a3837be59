using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Shared.Search;
using UiPath.Studio.Plugin.Workflow.Search.TypeCache.Models;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Shared;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Services;

/// <summary>
/// The common part of the activities panel's window service: the current view options and their
/// change event, inserting an activity into the open workflow, and the requests that the panel
/// sends to the shell (activate the panel, open the package manager). The derived service builds
/// the panel and focuses its parts.
/// </summary>
internal abstract class ToolboxWindowServiceBase : IToolboxWindowService
{
    protected readonly IDesignerRepository _designerRepository;
    protected readonly IDispatcherService _dispatcherService;

    protected ToolboxWindowServiceBase(IDesignerRepository designerRepository, IDispatcherService dispatcherService)
    {
        _designerRepository = designerRepository;
        _dispatcherService = dispatcherService;
    }

    public ToolboxViewOptions CurrentSettings { get; private set; }

    public event EventHandler<DroppedActivityEventArgs> ActivityDropped;

    public event EventHandler<ToolboxViewOptions> SettingsChanged;

    /// <summary>Raised when the panel asks the shell to bring it to the front.</summary>
    public event EventHandler ActivateTriggered;

    /// <summary>Raised when the panel asks the shell to open the package manager, with the search text.</summary>
    public event EventHandler<string> OpenPackageManagerRequested;

    public abstract Task<UiElementMarshalToken> GetToolboxWindow();

    public abstract Task<Void> FocusSearchActivities();

    public abstract Task<Void> FocusWebService(JsonValue<IWebServiceReference> webService);

    public virtual Task ChangeSettings(ToolboxViewOptions viewOptions)
    {
        SetCurrentSettings(viewOptions);
        return OnSettingsChanged(viewOptions);
    }

    /// <summary>
    /// Asks the open designer to add the activity; the activity panel then hears of it through
    /// ActivityDropped. Without an open designer nothing happens.
    /// </summary>
    public Task InsertActivity(string activityClassName, ActivitySearchContext searchContext)
    {
        if (string.IsNullOrEmpty(activityClassName))
        {
            return Task.CompletedTask;
        }
        var args = new DroppedActivityEventArgs(activityClassName);
        var designer = _designerRepository?.GetAllDesigners().FirstOrDefault();
        if (designer == null)
        {
            return Task.CompletedTask;
        }
        return _dispatcherService.InvokeAsync(() =>
        {
            designer.RequestAddActivity(args);
            OnActivityDropped(args);
        });
    }

    public Task OpenPackageManager(string searchString)
    {
        OpenPackageManagerRequested?.Invoke(this, searchString);
        return Task.CompletedTask;
    }

    protected void SetCurrentSettings(ToolboxViewOptions viewOptions) => CurrentSettings = viewOptions;

    protected Task OnSettingsChanged(ToolboxViewOptions viewOptions)
    {
        SettingsChanged?.Invoke(this, viewOptions);
        return Task.CompletedTask;
    }

    protected Task OnActivateTriggered(EventArgs args)
    {
        ActivateTriggered?.Invoke(this, args);
        return Task.CompletedTask;
    }

    protected void OnActivityDropped(DroppedActivityEventArgs args) => ActivityDropped?.Invoke(this, args);
}
