using System.Activities;
using System.Activities.Presentation;
using System.Windows;
using System.Windows.Media;

namespace UiPath.Studio.Plugin.Workflow.Shared.WorkflowHandling
{
    /// <summary>
    /// The item type that drag sources put in a drop's data when the activity is added later, through
    /// an add-activity request, instead of by the drop itself. The designer creates it on the drop and
    /// calls Create with the drop target: it records the container the drop landed in (Element) and the
    /// index to insert at (the end of a list of activities, else 0), runs the Setup callback the canvas
    /// set for this drop once, and inserts nothing itself.
    /// </summary>
    public sealed class ActivityPlaceholderFactory : IActivityTemplateFactory
    {
        /// <summary>Runs once, at the next drop of a placeholder; set before the drop.</summary>
        public static System.Action Setup { get; set; }

        /// <summary>The designer of the activity the last placeholder was dropped in; null when none.</summary>
        public static WorkflowViewElement Element { get; private set; }

        public static int InsertIndex { get; private set; }

        public Activity Create(DependencyObject target)
        {
            Element = target as WorkflowViewElement ?? FindParent<WorkflowViewElement>(target);
            InsertIndex = target is WorkflowItemsPresenter presenter ? presenter.Items?.Count ?? 0 : 0;

            var setup = Setup;
            Setup = null;
            setup?.Invoke();

            return null;
        }

        private static T FindParent<T>(DependencyObject element) where T : DependencyObject
        {
            var current = element is Visual ? VisualTreeHelper.GetParent(element) : null;
            while (current != null && current is not T)
            {
                current = VisualTreeHelper.GetParent(current);
            }

            return current as T;
        }
    }
}
