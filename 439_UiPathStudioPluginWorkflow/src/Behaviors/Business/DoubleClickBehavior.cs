/*
 * Base for behaviors that react to a left double click on an element inside an activity designer.
 * Initialize looks up the parent ActivityDesigner and the DesignerView service from the model
 * item's editing context, but only when the DataContext is a WorkflowViewElement with a model
 * item. It subscribes to MouseDown only when both lookups succeed. Clear unsubscribes under the
 * same condition, and subclasses decide what a double click does in HandleDoubleClick.
 */
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Windows;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.Behaviors;
using UiPath.Studio.App.Desktop.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Behaviors.Business;

public abstract class DoubleClickBehavior : BehaviorBase<FrameworkElement>
{
    private ActivityDesigner _activityDesigner;
    private DesignerView _designerView;

    #region Protected Methods
    protected abstract void HandleDoubleClick(MouseButtonEventArgs e);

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
                AssociatedObject.MouseDown += AssociatedObject_MouseDoubleClick;
            }
        }

    /// <summary>
    /// Both Initialize and Clear check this, so the unsubscribe in Clear matches the subscribe in
    /// Initialize.
    /// </summary>
    private bool HasValidState =>
        _activityDesigner is not null &&
        _designerView is not null;

    protected override void Clear()
        {
            base.Clear();

            if (!HasValidState) return;

            AssociatedObject.MouseDown -= AssociatedObject_MouseDoubleClick;
        }
    #endregion

    #region Event Handlers

    protected void AssociatedObject_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // MouseDown fires on every press. ClickCount 2 selects the second press of a double click,
        // while single presses and the third press of a triple click (count 3) are ignored.
        if (e.ChangedButton != MouseButton.Left || e.ClickCount != 2)
            return;

            HandleDoubleClick(e);
        }

    #endregion
}
