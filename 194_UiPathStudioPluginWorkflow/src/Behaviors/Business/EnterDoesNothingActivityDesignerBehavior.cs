/*
 * Stops the Enter key on an activity designer element by marking its KeyDown as handled. It does
 * this only when the element sits under an ActivityDesigner and a DesignerView service is
 * available. Clear removes the handler under the same condition that added it.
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
    public class EnterDoesNothingActivityDesignerBehavior : BehaviorBase<FrameworkElement>
    {
        #region Protected overrides

        private ActivityDesigner _activityDesigner;
        private DesignerView _designerView;

        protected override void Initialize()
        {
            base.Initialize();

            var workflowViewElement = AssociatedObject.DataContext as WorkflowViewElement;
            if (workflowViewElement != null && workflowViewElement.ModelItem != null)
            {
                _activityDesigner = AssociatedObject.GetParent<ActivityDesigner>();
                _designerView = workflowViewElement.ModelItem.GetEditingContext().Services.GetService<DesignerView>();
            }

            if (HasValidState)
                AssociatedObject.KeyDown += AssociatedObject_KeyReleased;
        }

        private static void AssociatedObject_KeyReleased(object sender, KeyEventArgs e)
        {
            // Only Enter is swallowed; all other keys pass through unchanged.
            if (e.Key == Key.Enter)
                e.Handled = true;
        }

        private bool HasValidState => _activityDesigner != null && _designerView != null;

        protected override void Clear()
        {
            base.Clear();

            if (!HasValidState)
                return;

            AssociatedObject.KeyDown -= AssociatedObject_KeyReleased;
        }
        #endregion Protected overrides
    }
}
