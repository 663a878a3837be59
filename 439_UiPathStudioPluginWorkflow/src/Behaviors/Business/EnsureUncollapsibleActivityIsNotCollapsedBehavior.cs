/*
 * When the element sits in the template of an activity designer that is not collapsible, this pins
 * and expands the designer once on initialize so that it shows expanded.
 */
using System.Activities.Presentation;
using System.Windows;

using UiPath.Studio.App.Desktop.Behaviors;

namespace UiPath.Studio.Plugin.Workflow.Behaviors.Business;

public class EnsureUncollapsibleActivityIsNotCollapsedBehavior : BehaviorBase<FrameworkElement>
{
    protected override void Initialize()
    {
        base.Initialize();

        if (AssociatedObject.TemplatedParent is ActivityDesigner activityDesigner && !activityDesigner.Collapsible)
        {
            activityDesigner.PinState = true;
            activityDesigner.ExpandState = true;
        }
    }
}
