using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Windows;
using System.Windows.Input;

using UiPath.Studio.App.Desktop.Behaviors;
using UiPath.Studio.App.Desktop.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Behaviors.Business;

public class EnterDoesNothingActivityDesignerBehavior : BehaviorBase<FrameworkElement>
{
    private ActivityDesigner _activityDesigner;
    private DesignerView _designerView;

    protected override void Initialize()
    {
        base.Initialize();

        if (AssociatedObject.DataContext is WorkflowViewElement { ModelItem: not null } viewElement)
        {
            _activityDesigner = AssociatedObject.GetParent<ActivityDesigner>();
            _designerView = viewElement.ModelItem.GetEditingContext().Services.GetService<DesignerView>();
        }

        if (HasValidState)
        {
            // Attached only inside a designer with a DesignerView, matching the check in Clear.
            AssociatedObject.KeyDown += AssociatedObject_KeyReleased;
        }
    }

    /// <summary>
    /// Runs on KeyDown despite the name.
    /// </summary>
    private static void AssociatedObject_KeyReleased(object sender, KeyEventArgs e)
    {
        // Stop the DesignerView from receiving the Enter press that would cause the IsEditing flag to get set on the Designer.
        // This marks the item as dirty even if no changes are performed.
        if (e.Key == Key.Enter)
        {
            e.Handled = true;
        }
    }

    private bool HasValidState =>
        _activityDesigner is not null &&
        _designerView is not null;

    protected override void Clear()
    {
        base.Clear();

        if (!HasValidState) return;

        AssociatedObject.KeyDown -= AssociatedObject_KeyReleased;
    }
}
