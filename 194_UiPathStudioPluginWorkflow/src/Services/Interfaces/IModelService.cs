using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

/// <summary>The model of an open workflow: its root item and the changes made to it.</summary>
public interface IModelService
{
    ModelItem Root { get; }

    event EventHandler<ModelChangedEventArgs> ModelChanged;

    /// <summary>The items from <paramref name="startingItem"/> down whose type is <paramref name="type"/> or derives from it.</summary>
    IEnumerable<ModelItem> Find(ModelItem startingItem, Type type);
}
