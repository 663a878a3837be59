using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;

namespace UiPath.Studio.Plugin.Workflow.Presentation;

/// <summary>Calls back when the properties of a model item's children change.</summary>
public interface IModelChangeSubscribeService
{
    void AddChildModelChangeCallaback(ModelItem parent, Action<ModelChangeInfo> callback);

    /// <summary>Removes one callback registered for the item; the item's other callbacks stay.</summary>
    void RemoveChildModelChangeCallback(ModelItem parent, Action<ModelChangeInfo> callback);
}
