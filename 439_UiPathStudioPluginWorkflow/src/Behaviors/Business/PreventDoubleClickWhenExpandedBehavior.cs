/*
 * Marks a left double click as handled when the enclosing activity designer is already shown
 * expanded. A collapsed designer gets the event unchanged.
 */
using System.Activities.Presentation;
using System.Windows.Input;

using UiPath.Studio.App.Desktop.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Behaviors.Business;

public class PreventDoubleClickWhenExpandedBehavior : DoubleClickBehavior
{
    protected override void HandleDoubleClick(MouseButtonEventArgs e)
    {
        if (AssociatedObject.GetParent<ActivityDesigner>().ShowExpanded)
            e.Handled = true;
    }
}
