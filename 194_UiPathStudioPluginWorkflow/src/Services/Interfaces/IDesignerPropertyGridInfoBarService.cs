using System;
using System.Activities.Presentation.Model;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

/// <summary>
/// The info bar over a designer's property grid: each selection change is offered to the
/// handlers, and a message that one of them sets is shown above the grid.
/// </summary>
public interface IDesignerPropertyGridInfoBarService
{
    event EventHandler<PropertyGridInfoBarEventArgs> SelectionChanged;

    /// <summary>Raises <see cref="SelectionChanged"/> again for the designer's current selection.</summary>
    void RequerySelections(string designerId);
}

/// <summary>The item selected in a property grid, and the message a handler sets for its info bar.</summary>
public class PropertyGridInfoBarEventArgs : EventArgs
{
    public PropertyGridInfoBarEventArgs(ModelItem selectedModelItem)
    {
        SelectedModelItem = selectedModelItem;
    }

    public ModelItem SelectedModelItem { get; }

    public InfoBarMessage Message { get; set; }
}
