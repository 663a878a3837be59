/*
 * Swallows double-clicks on an activity designer that is already expanded. Marking the event
 * handled keeps later handlers that skip handled events from acting on it.
 */
using System.Windows.Input;
using System.Diagnostics.CodeAnalysis;

using UiPath.Studio.App.Desktop.Extensions;
using System.Activities.Presentation;

namespace UiPath.Studio.Plugin.Workflow.Behaviors.Business
{
    [ExcludeFromCodeCoverage]
    public class PreventDoubleClickWhenExpandedBehavior : DoubleClickBehavior
    {
        protected override void HandleDoubleClick(MouseButtonEventArgs e)
        {
            var activityDesigner = AssociatedObject.GetParent<ActivityDesigner>();
            if (activityDesigner.ShowExpanded)
            {
                e.Handled = true;
            }
        }
    }
}
