using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Activities.Validation;
using System.Reflection;
using System.Threading;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Search.TypeCache.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Search;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

/// <summary>
/// A workflow designer kept by the designer repository: loads a file, hands out the services of
/// its editing context, saves, and tells when its workflow changes.
/// </summary>
public interface IWorkflowDesigner : IServiceContainer
{
    string UniqueId { get; }

    string FilePath { get; }

    EditingContext Context { get; }

    /// <summary>Whether the designer's workflow can't be edited (the editing context's read-only state).</summary>
    bool IsReadOnly { get; set; }

    event EventHandler<WorkflowEventArgs> WorkflowChanged;

    ModelService GetModelService();

    ModelItem GetRootModelItem();

    ModelItem GetSelectedModelItem();

    ModelItem GetModelItemByIdRef(string idRef);

    IEnumerable<ModelItem> GetAllActivities();

    /// <summary>The variables declared at the workflow's root.</summary>
    IEnumerable<ModelItem> GetRootVariables();

    /// <summary>Creates an activity of the type (through its factory when it has one), for the designer to insert.</summary>
    Task<object> CreateActivity(string activityTypeName, object creationContext);

    void Load(string filePath);

    void FastSave(string filePath);

    /// <summary>Whether the workflow can be written by FastSave; otherwise Save writes it.</summary>
    bool CanFastSave();

    void Save(string filePath);

    /// <summary>Writes the workflow as it is now to the file, without making it the designer's file.</summary>
    void SaveSnapshot(string filePath);

    /// <summary>Clears from the workflow what must not be saved.</summary>
    void Sanitize();

    Task LoadAsync(string filePath);

    void RemoveActivity(ModelItem activity);

    /// <summary>The designer's validation errors (with warnings when asked).</summary>
    Task<IEnumerable<ValidationError>> GetValidationErrors(bool includeWarnings, CancellationToken cancellationToken);

    /// <summary>Moves the designer's types from the previous build of the project's code to the new one.</summary>
    Task ReplaceAssembly(Assembly previousAssembly, Assembly newAssembly);

    void UpdateIdRefs();

    void InsertActivities(IEnumerable<Activity> activities, ActivityLocation location);

    /// <summary>Creates the activity of that class and inserts it where the search context says (or at the selection).</summary>
    Task InsertActivity(string activityClassName, ActivitySearchContext searchContext);

    /// <summary>Creates the activity of that class and inserts it next to the selected activity; the analytics tell where it was chosen.</summary>
    Task InsertActivity(string activityClassName, UiPath.Studio.Plugin.Workflow.Contracts.Search.ActivityAnalytics analytics);

    void RaiseWorkflowChangedEvent(bool logSaveActivityUsageAnalytics);

    /// <summary>Adds the activity that was dropped on or requested for this designer.</summary>
    void RequestAddActivity(DroppedActivityEventArgs args);

    /// <summary>Adds an activity chosen for the search context (its data and, when known, its location).</summary>
    void RequestAddActivity(ActivitySearchContext searchContext);
}
