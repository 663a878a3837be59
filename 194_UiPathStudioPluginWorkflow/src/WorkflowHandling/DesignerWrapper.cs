using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Hosting;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Activities.Presentation.View;
using System.Activities.Presentation.ViewState;
using System.Activities.Validation;
using System.Activities.XamlIntegration;
using System.IO;
using System.Reflection;
using System.Windows;
using UiPath.Studio.Plugin.Workflow.Search;
using UiPath.Studio.Plugin.Workflow.Search.TypeCache.Models;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Search;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

/// <summary>
/// The plug-in's workflow designer: a WorkflowDesigner that loads and saves one workflow file, hands
/// out the services of its editing context, runs the designer configuration's behaviors (the context
/// services and initialization ones after each load, the model-changed ones around each change) and
/// tells when its workflow changes.
/// </summary>
public class DesignerWrapper : IWorkflowDesigner, IDesignerOwner, IWorkflowDesignerCommon
{
    private const string ActivitiesPropertyName = "Activities";

    private readonly IDesignerConfiguration _configuration;
    private readonly IAddActivitySearchCommandService _addActivitySearchCommandService;
    private WorkflowDesigner _designer = new WorkflowDesigner();
    private ModelService _modelService;
    private bool _isDirty;

    public DesignerWrapper(IDesignerConfiguration configuration, IAddActivitySearchCommandService addActivitySearchCommandService)
    {
        _configuration = configuration;
        _addActivitySearchCommandService = addActivitySearchCommandService;
    }

    public string UniqueId { get; } = Guid.NewGuid().ToString();

    public string FilePath { get; set; }

    public EditingContext Context => _designer.Context;

    public bool IsReadOnly
    {
        get => Context.Items.GetValue<ReadOnlyState>().IsReadOnly;
        set
        {
            var readOnlyState = Context.Items.GetValue<ReadOnlyState>();
            readOnlyState.IsReadOnly = value;
            Context.Items.SetValue(readOnlyState);
        }
    }

    /// <summary>The designer's property inspector (the properties panel shows it for the active workflow).</summary>
    public UIElement PropertyInspectorView => _designer.PropertyInspectorView;

    /// <summary>The imports (namespaces) that the designer's imports view shows.</summary>
    public ImportsDesignerController ImportsDesignerController => new ImportsDesignerController(Context);

    public event EventHandler<WorkflowEventArgs> WorkflowChanged;

    /// <summary>The service of the editing context; the designer's view for DesignerView; null when there is none.</summary>
    public T GetService<T>() where T : class
    {
        if (typeof(T) == typeof(DesignerView))
        {
            return _designer.Context.Services.GetService<DesignerView>() as T ?? _designer.View as T;
        }

        return _designer.Context.Services.GetService<T>();
    }

    public ModelService GetModelService() => GetService<ModelService>();

    public ModelItem GetRootModelItem() => GetModelService()?.Root;

    public ModelItem GetSelectedModelItem() => Context.Items.GetValue<Selection>()?.PrimarySelection;

    public ModelItem GetModelItemByIdRef(string idRef)
        => string.IsNullOrEmpty(idRef) ? null : GetAllActivities().FirstOrDefault(item => WorkflowViewState.GetIdRef(item.GetCurrentValue()) == idRef);

    public IEnumerable<ModelItem> GetAllActivities()
    {
        var modelService = GetModelService();
        return modelService?.Root == null ? Enumerable.Empty<ModelItem>() : modelService.Find(modelService.Root, typeof(Activity));
    }

    public IEnumerable<ModelItem> GetRootVariables() => DesignerOwnerExtensions.GetRootVariables(this);

    /// <summary>
    /// The activity of the type named (assembly-qualified, or found in the loaded assemblies); a generic
    /// definition is made over object; an activity template factory makes it for the creation context
    /// (a drop target) or the designer's view. Null when the type is not found.
    /// </summary>
    public Task<object> CreateActivity(string activityTypeName, object creationContext)
    {
        var type = FindType(activityTypeName);
        if (type == null)
        {
            return Task.FromResult<object>(null);
        }

        if (type.IsGenericTypeDefinition)
        {
            type = type.MakeGenericType(type.GetGenericArguments().Select(_ => typeof(object)).ToArray());
        }

        var instance = Activator.CreateInstance(type);
        if (instance is IActivityTemplateFactory factory)
        {
            instance = factory.Create(creationContext as DependencyObject ?? GetService<DesignerView>());
        }

        return Task.FromResult(instance);
    }

    public void Load(string filePath)
    {
        FilePath = filePath;
        _designer.Load(filePath);
        OnLoaded();
    }

    public Task LoadAsync(string filePath)
    {
        Load(filePath);
        return Task.CompletedTask;
    }

    /// <summary>Writes the designer's text to the file, without the designer's own save steps.</summary>
    public void FastSave(string filePath)
    {
        SaveSnapshot(filePath);
        _isDirty = false;
    }

    /// <summary>Only a designer that holds a loaded workflow that is not in error writes its text as it is.</summary>
    public bool CanFastSave() => _modelService != null && !_designer.IsInErrorState();

    public void Save(string filePath)
    {
        _designer.Save(filePath);
        FilePath = filePath;
        _isDirty = false;
    }

    public void SaveSnapshot(string filePath)
    {
        _designer.Flush();
        File.WriteAllText(filePath, _designer.Text);
    }

    /// <summary>
    /// Loads the designer again from its own text, so that activities and expressions that did not
    /// resolve with an earlier build resolve with the current one.
    /// </summary>
    public void Sanitize() => Reload();

    public void RemoveActivity(ModelItem activity)
    {
        if (activity?.Parent is ModelItemCollection collection)
        {
            collection.Remove(activity);
        }
        else
        {
            activity?.Source?.ClearValue();
        }
    }

    /// <summary>The errors (and, when asked, the warnings) of the workflow as the designer holds it now.</summary>
    public Task<IEnumerable<ValidationError>> GetValidationErrors(bool includeWarnings, CancellationToken cancellationToken)
    {
        _designer.Flush();
        var activity = ActivityXamlServices.Load(new StringReader(_designer.Text));
        cancellationToken.ThrowIfCancellationRequested();
        var results = ActivityValidationServices.Validate(activity);
        var errors = includeWarnings ? results.Errors.Concat(results.Warnings) : results.Errors;
        return Task.FromResult<IEnumerable<ValidationError>>(errors.ToList());
    }

    /// <summary>
    /// A workflow that names types of the previous build is loaded again, so that they resolve to the
    /// new build's types; another workflow is left as it is.
    /// </summary>
    public Task ReplaceAssembly(Assembly previousAssembly, Assembly newAssembly)
    {
        if (previousAssembly != null && GetAllActivities().Any(item => item.ItemType.Assembly == previousAssembly))
        {
            Reload();
        }

        return Task.CompletedTask;
    }

    /// <summary>Gives each activity that has none an id ref, so that results and locations can name it.</summary>
    public void UpdateIdRefs()
    {
        var modelItemsManager = GetService<IModelItemsManager>();
        if (modelItemsManager != null)
        {
            modelItemsManager.UpdateIdRefs();
            return;
        }

        foreach (var activity in GetAllActivities().Select(item => item.GetCurrentValue()))
        {
            if (string.IsNullOrEmpty(WorkflowViewState.GetIdRef(activity)))
            {
                WorkflowViewState.SetIdRef(activity, $"{activity.GetType().Name}_{Guid.NewGuid():N}");
            }
        }
    }

    /// <summary>
    /// Inserts the activities, in order, into the list of activities of the location's container at its
    /// index; without a location, after the selected activity (or at the end of the workflow's list).
    /// </summary>
    public void InsertActivities(IEnumerable<Activity> activities, ActivityLocation location)
    {
        var (collection, index) = location?.ContainerIdRef != null
            ? (GetModelItemByIdRef(location.ContainerIdRef)?.Properties[ActivitiesPropertyName]?.Collection, location.InsertIndex)
            : GetInsertPointNextToSelection();

        if (collection == null)
        {
            return;
        }

        index = Math.Max(0, Math.Min(index, collection.Count));
        foreach (var activity in activities)
        {
            collection.Insert(index++, activity);
        }
    }

    /// <summary>
    /// Inserts at the context's location; without one, next to the activity that was selected when the
    /// search started (else next to the selection).
    /// </summary>
    public async Task InsertActivity(string activityClassName, ActivitySearchContext searchContext)
    {
        if (await CreateActivity(activityClassName, null) is not Activity activity)
        {
            return;
        }

        if (searchContext?.Location == null
            && searchContext is UiPath.Studio.Plugin.Workflow.Contracts.Search.ActivitySearchContext { SelectedActivityIdRef: { } selectedIdRef }
            && GetModelItemByIdRef(selectedIdRef) is { Parent: ModelItemCollection siblings } selected)
        {
            siblings.Insert(siblings.IndexOf(selected) + 1, activity);
            return;
        }

        InsertActivities(new[] { activity }, searchContext?.Location);
    }

    public async Task InsertActivity(string activityClassName, UiPath.Studio.Plugin.Workflow.Contracts.Search.ActivityAnalytics analytics)
    {
        if (await CreateActivity(activityClassName, null) is Activity activity)
        {
            InsertActivities(new[] { activity }, null);
        }
    }

    public void RaiseWorkflowChangedEvent(bool logSaveActivityUsageAnalytics)
    {
        WorkflowChanged?.Invoke(this, new WorkflowEventArgs { WorkflowId = UniqueId, IsDirty = _isDirty });
    }

    /// <summary>The dropped activity is made and inserted next to the selection.</summary>
    public void RequestAddActivity(DroppedActivityEventArgs args)
    {
        _ = InsertActivity(args?.ClassName, (UiPath.Studio.Plugin.Workflow.Contracts.Search.ActivityAnalytics)null);
    }

    /// <summary>The activity search opens for the context; the activity chosen there is inserted through InsertActivity.</summary>
    public void RequestAddActivity(ActivitySearchContext searchContext)
    {
        _addActivitySearchCommandService?.Open(searchContext);
    }

    /// <summary>Runs the configuration's behaviors for something dropped on the designer.</summary>
    public void ExecuteDropBehaviors(DragEventArgs args)
    {
        foreach (var behavior in _configuration?.WorkflowDesigner_DropBehaviors ?? Enumerable.Empty<ICustomDesignerBehavior<DragEventArgs>>())
        {
            behavior.Execute(this, args);
        }
    }

    /// <summary>Runs the configuration's behaviors for something dragged onto the designer.</summary>
    public void ExecuteDragBehaviors(DragEventArgs args)
    {
        foreach (var behavior in _configuration?.WorkflowDesigner_DragEnterBehaviors ?? Enumerable.Empty<ICustomDesignerBehavior<DragEventArgs>>())
        {
            behavior.Execute(this, args);
        }
    }

    private void OnLoaded()
    {
        if (_modelService != null)
        {
            _modelService.ModelChanged -= ModelService_ModelChanged;
        }

        _modelService = GetModelService();
        if (_modelService != null)
        {
            _modelService.ModelChanged += ModelService_ModelChanged;
        }

        _isDirty = false;
        foreach (var behavior in _configuration?.DesignerContextService_Behaviors ?? Enumerable.Empty<IDesignerContextServiceBehavior>())
        {
            behavior.Execute(this, Context);
        }

        foreach (var behavior in _configuration?.DesignerInitialization_Behaviors ?? Enumerable.Empty<IDesignerInitializationBehavior>())
        {
            behavior.Execute(this, null);
        }
    }

    private void ModelService_ModelChanged(object sender, ModelChangedEventArgs e)
    {
        foreach (var behavior in _configuration?.Pre_ModelService_ModelChanged_Behaviors ?? Enumerable.Empty<ICustomDesignerBehavior<ModelChangedEventArgs>>())
        {
            behavior.Execute(this, e);
        }

        _isDirty = true;
        RaiseWorkflowChangedEvent(false);

        foreach (var behavior in _configuration?.Post_ModelService_ModelChanged_Behaviors ?? Enumerable.Empty<ICustomDesignerBehavior<ModelChangedEventArgs>>())
        {
            behavior.Execute(this, e);
        }
    }

    /// <summary>A new designer over the current one's text; the workflow stays as unsaved as it was.</summary>
    private void Reload()
    {
        _designer.Flush();
        var text = _designer.Text;
        var isDirty = _isDirty;
        _designer = new WorkflowDesigner { Text = text };
        _designer.Load();
        OnLoaded();
        _isDirty = isDirty;
    }

    /// <summary>The list to insert into and the index: after the selected activity in its list, else the end of the first list from the root down.</summary>
    private (ModelItemCollection collection, int index) GetInsertPointNextToSelection()
    {
        var selected = GetSelectedModelItem();
        if (selected?.Parent is ModelItemCollection parentCollection)
        {
            return (parentCollection, parentCollection.IndexOf(selected) + 1);
        }

        var container = selected?.Properties[ActivitiesPropertyName] != null
            ? selected
            : GetAllActivities().FirstOrDefault(item => item.Properties[ActivitiesPropertyName]?.Collection != null);
        var collection = container?.Properties[ActivitiesPropertyName]?.Collection;
        return (collection, collection?.Count ?? 0);
    }

    private static Type FindType(string typeName)
    {
        if (string.IsNullOrEmpty(typeName))
        {
            return null;
        }

        return Type.GetType(typeName)
            ?? AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(typeName)).FirstOrDefault(type => type != null);
    }
}

/// <summary>What the designer's imports view shows: the namespaces imported in the editing context.</summary>
public sealed class ImportsDesignerController
{
    private readonly EditingContext _context;

    public ImportsDesignerController(EditingContext context)
    {
        _context = context;
    }

    /// <summary>Takes the namespaces out of the imports the designer shows.</summary>
    public void RemoveUnavailableImports(IEnumerable<string> namespaces)
    {
        var imported = _context?.Items.GetValue<ImportedNamespaceContextItem>()?.ImportedNamespaces;
        if (imported == null)
        {
            return;
        }

        foreach (var name in namespaces.ToList())
        {
            imported.Remove(name);
        }
    }
}
