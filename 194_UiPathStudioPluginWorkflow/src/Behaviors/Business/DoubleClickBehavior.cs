/*
 * Gives activity designers a base class for reacting to a left double-click. The behavior
 * subscribes to MouseDown only when its element sits under an ActivityDesigner and the editing
 * context provides a DesignerView. Matching double-clicks are passed to HandleDoubleClick. Two
 * subclasses are shown: this file's expands and pins a collapsed designer, and the other file's
 * marks the click handled on an expanded one.
 */
using System.Windows;
using System.Windows.Input;
using System.Activities.Presentation;
using System.Activities.Presentation.View;

using UiPath.Studio.App.Desktop.Behaviors;
using UiPath.Studio.App.Desktop.Extensions;
using System.Activities.Presentation.Model;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.Behaviors.Business
{
    [ExcludeFromCodeCoverage]
    public abstract class DoubleClickBehavior : BehaviorBase<FrameworkElement>
    {
        private ActivityDesigner _activityDesigner;
        private DesignerView _designerView;

        #region Protected Methods

        protected abstract void HandleDoubleClick(MouseButtonEventArgs e);

        #endregion Protected Methods

        #region Protected Overrides

        protected override void Initialize()
        {
            base.Initialize();

            var workflowViewElement = AssociatedObject.DataContext as WorkflowViewElement;
            if (workflowViewElement != null && workflowViewElement.ModelItem != null)
            {
                _activityDesigner = AssociatedObject.GetParent<ActivityDesigner>();
                _designerView = workflowViewElement.ModelItem.GetEditingContext().Services.GetService<DesignerView>();
            }

            // When the state is not valid, no handler is attached, and Clear therefore skips
            // removing one.
            if (HasValidState)
                AssociatedObject.MouseDown += AssociatedObject_MouseDoubleClick;
        }

        private bool HasValidState => _activityDesigner != null && _designerView != null;

        protected override void Clear()
        {
            base.Clear();

            if (!HasValidState)
                return;

            AssociatedObject.MouseDown -= AssociatedObject_MouseDoubleClick;
        }

        #endregion

        #region Events

        protected void AssociatedObject_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // MouseDown fires for every press; only the second left press, with ClickCount of 2,
            // counts.
            if (e.ChangedButton != MouseButton.Left ||
                e.ClickCount != 2)
            {
                return;
            }

            HandleDoubleClick(e);
        }
        #endregion Events
    }

    public class DoubleClickExpandActivityDesignerBehavior : DoubleClickBehavior
    {
        #region Protected overrides

        protected override void HandleDoubleClick(MouseButtonEventArgs e)
        {
            var activityDesigner = AssociatedObject.GetParent<ActivityDesigner>();
            // A collapsed designer is expanded and pinned, and the event is marked handled. A
            // double-click on an already expanded designer is left unhandled.
            if (!activityDesigner.ShowExpanded)
            {
                activityDesigner.ExpandState = true;
                activityDesigner.PinState = true;
                e.Handled = true;
            }
        }
        #endregion Protected overrides
    }
}
