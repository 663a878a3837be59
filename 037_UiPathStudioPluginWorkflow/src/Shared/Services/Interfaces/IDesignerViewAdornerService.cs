/*
 * Supplies the UI element shown at a designer's top right, given its editing context.
 */
using System.Activities.Presentation;
using System.Windows;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    public interface IDesignerViewAdornerService
    {
        UIElement GetTopRightView(EditingContext context);
    }
}
