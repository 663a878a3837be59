using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Windows;
using UiPath.Studio.Plugin.Workflow.Tutorial.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Tutorial.Services;

/// <summary>
/// Reads the screen bounds of the designer's views: of an activity's designer (through the
/// editing context's view service) and of the whole designer view.
/// </summary>
internal sealed class WorkflowTutorialViewService : IWorkflowTutorialViewService
{
    public Rect? GetModelItemBounds(ModelItem modelItem)
    {
        // ModelItem.View asks the editing context's view service for the activity's designer
        // (the reference assemblies keep the abstract ViewService itself out of reach).
        return GetScreenBounds(modelItem?.View as FrameworkElement);
    }

    public Rect? GetDesignerBounds(IWorkflowDesigner designer)
        => GetScreenBounds(designer?.Context?.Services.GetService<DesignerView>());

    private static Rect? GetScreenBounds(FrameworkElement element)
    {
        if (element == null || !element.IsVisible || PresentationSource.FromVisual(element) == null)
        {
            return null;
        }
        var topLeft = element.PointToScreen(new Point(0, 0));
        return new Rect(topLeft, new Size(element.ActualWidth, element.ActualHeight));
    }
}
