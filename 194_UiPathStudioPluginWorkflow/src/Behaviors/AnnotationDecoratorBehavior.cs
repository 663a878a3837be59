/*
 * Links a standard annotation decorator to the ActivityDesigner that contains the associated
 * element once that element has loaded, and unlinks it when the behavior is cleared. Clear removes
 * the Loaded handler before unlinking, so a later load cannot link the decorator again.
 */
using System.Activities.Presentation;
using System.Windows;
using UiPath.Studio.App.Desktop.Behaviors;
using UiPath.Studio.App.Desktop.Extensions;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Behaviors
{
    public sealed class AnnotationDecoratorBehavior : BehaviorBase<FrameworkElement>
    {
        protected override void Initialize()
        {
            base.Initialize();
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        protected override void Clear()
        {
            base.Clear();
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            WorkflowHandling.DesignerWrapperUtils.AnnotationDecoratorUtils.UnlinkStandardAnnotationDecorator(AssociatedObject.GetParent<ActivityDesigner>());
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs on every Loaded event, and the parent designer is looked up on each call
            // rather than cached.
            WorkflowHandling.DesignerWrapperUtils.AnnotationDecoratorUtils.CreateAndLinkStandardAnnotationDecorator(AssociatedObject.GetParent<ActivityDesigner>());
        }
    }
}
