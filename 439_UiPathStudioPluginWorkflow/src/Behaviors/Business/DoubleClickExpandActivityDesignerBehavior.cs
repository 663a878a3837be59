/*
 * Expands and pins a collapsed activity designer when it is double-clicked and marks the event
 * handled. If the designer is already shown expanded, the event is left untouched.
 */
using System.Windows.Input;

using UiPath.Studio.App.Desktop.Behaviors;
using UiPath.Studio.App.Desktop.Extensions;

using System.Activities.Presentation;

namespace UiPath.Studio.Plugin.Workflow.Behaviors.Business;

public class DoubleClickExpandActivityDesignerBehavior : DoubleClickBehavior
{
    protected override void HandleDoubleClick(MouseButtonEventArgs e)
    {
        var activityDesigner = AssociatedObject.GetParent<ActivityDesigner>();
        if(!activityDesigner.ShowExpanded)
        {
            activityDesigner.ExpandState = true;
            activityDesigner.PinState = true;
            e.Handled = true;
        }
    }
}
