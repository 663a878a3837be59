using UiPath.Studio.Plugin.Workflow.Shared.Search;
using UiPath.Studio.Plugin.Workflow.Search.TypeCache.Models;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

/// <summary>
/// The activities panel's window service: the panel's view options, inserting an activity into
/// the open workflow, opening the package manager, and the events the panel follows.
/// </summary>
public interface IToolboxWindowService
{
    ToolboxViewOptions CurrentSettings { get; }

    /// <summary>Raised when an activity is dropped on or requested for a designer.</summary>
    event EventHandler<DroppedActivityEventArgs> ActivityDropped;

    event EventHandler<ToolboxViewOptions> SettingsChanged;

    Task ChangeSettings(ToolboxViewOptions viewOptions);

    Task InsertActivity(string activityClassName, ActivitySearchContext searchContext);

    Task OpenPackageManager(string searchString);
}
