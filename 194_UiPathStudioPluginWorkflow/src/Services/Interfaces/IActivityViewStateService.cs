using System.Activities.Presentation.Model;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

/// <summary>The view state that the designer keeps for activities (size, collapsed state, ...).</summary>
public interface IActivityViewStateService
{
    /// <summary>Drops the view state kept for the activity, as when it is removed from the workflow.</summary>
    void RemoveActivityViewState(ModelItem activity);
}
