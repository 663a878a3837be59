using System.Activities.Presentation.Model;
using System.Windows;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Tutorial.Services.Interfaces;

/// <summary>Where the designer shows things on screen, for the tutorial's highlights.</summary>
public interface IWorkflowTutorialViewService
{
    /// <summary>The screen bounds of the item's view; null when it has no visible view.</summary>
    Rect? GetModelItemBounds(ModelItem modelItem);

    /// <summary>The screen bounds of the designer's view; null when it is not shown.</summary>
    Rect? GetDesignerBounds(IWorkflowDesigner designer);
}
