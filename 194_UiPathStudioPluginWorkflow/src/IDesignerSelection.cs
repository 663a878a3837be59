using System.Activities.Presentation;
using System.Activities.Presentation.Model;

namespace UiPath.Studio.Plugin.Workflow;

/// <summary>Brings a model item into view and selects it in its designer.</summary>
public interface IDesignerSelection
{
    /// <summary>Scrolls the item into view and gives it the keyboard focus.</summary>
    void Focus(ModelItem modelItem);

    /// <summary>Makes the item the designer's only selected item.</summary>
    void SelectOnly(EditingContext context, ModelItem modelItem);
}
