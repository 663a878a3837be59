/*
 * Rotates a TextBlock used as an expand/collapse indicator: 270 degrees when its Node is marked
 * collapsed in the shared CollapsibleState map, 0 otherwise. The check runs on attach and whenever
 * Node or CollapsibleState is set. A change made only inside IsCollapsedMap does not re-run it.
 */
using System.Windows;
using System.Windows.Media;
using UiPath.TorvaVio.Utils;
using Microsoft.Xaml.Behaviors;

namespace UiPath.TorvaVio.WPF.Behaviors
{
    internal class CollapsibleIndicatorBehavior : Behavior<System.Windows.Controls.TextBlock>
    {
        public static readonly DependencyProperty NodeProperty =
            DependencyProperty.Register(
               "Node",
               typeof(ICollapsible),
               typeof(CollapsibleIndicatorBehavior),
               new PropertyMetadata(null, OnCollapsibleStateChanged));

        public static readonly DependencyProperty CollapsibleStateProperty =
            DependencyProperty.Register(
               "CollapsibleState",
               typeof(CollapsibleState),
               typeof(CollapsibleIndicatorBehavior),
               new PropertyMetadata(null, OnCollapsibleStateChanged));

        protected override void OnAttached()
        {
            // Property callbacks can fire before the TextBlock is attached, and then they do
            // nothing, so the state is applied again here.
            RotateIfNodeCollapsed();
        }

        public ICollapsible Node
        {
            get => (ICollapsible)GetValue(NodeProperty);
            set => SetValue(NodeProperty, value);
        }

        public CollapsibleState CollapsibleState
        {
            get => (CollapsibleState)GetValue(CollapsibleStateProperty);
            set => SetValue(CollapsibleStateProperty, value);
        }

        private static void OnCollapsibleStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CollapsibleIndicatorBehavior)d).RotateIfNodeCollapsed();
        }

        private void RotateIfNodeCollapsed()
        {
            // A missing TextBlock, Node or state, or an Id absent from the map, leaves the current
            // transform untouched.
            if (AssociatedObject != null && Node != null && CollapsibleState != null && CollapsibleState.IsCollapsedMap.TryGetValue(
                Node.Id,
                out var isCollapsed))
            {
                AssociatedObject.RenderTransform = new RotateTransform(isCollapsed ? 270 : 0);
            }
        }
    }
}
