using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;

namespace UiPath.Studio.Plugin.Workflow;

/// <summary>Brings a model item into view and selects it in its designer.</summary>
public interface IDesignerSelection
{
    /// <summary>Scrolls the item into view and gives it the keyboard focus.</summary>
    void Focus(ModelItem modelItem);

    /// <summary>Makes the item the designer's only selected item.</summary>
    void SelectOnly(EditingContext context, ModelItem modelItem);

    /// <summary>Adds the item to the selection, or takes it out when it is selected.</summary>
    void Toggle(EditingContext context, ModelItem modelItem);

    /// <summary>The handler hears of each change of the designer's selection.</summary>
    void Subscribe(EditingContext context, SubscribeContextCallback<Selection> handler);

    void Unsubscribe(EditingContext context, SubscribeContextCallback<Selection> handler);
}
