/*
 * Walks WPF element trees breadth-first and lazily yields descendants of a requested type, one
 * method following the logical tree and the other the visual tree. Each call keeps its own queue,
 * so matches come out level by level.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace UiPath.Automation.Plugin.Workflow.Satellite.Utilities
{
    public static class UiTreeHelper
    {
        public static IEnumerable<T> FindLogicalChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                yield break;

            var logicalQueue = new Queue<DependencyObject>();
            logicalQueue.Enqueue(parent);

            while (logicalQueue.Count != 0)
            {
                var current = logicalQueue.Dequeue();

                if (current == null)
                    continue;

                // Nodes that are neither element kind can still be yielded when they match, but
                // their own children are never expanded.
                if (!(current is FrameworkElement) && !(current is FrameworkContentElement))
                    continue;

                // OfType drops logical children that are not DependencyObjects, such as plain
                // strings.
                foreach (var logicalChild in LogicalTreeHelper.GetChildren(current).OfType<DependencyObject>())
                {
                    if (logicalChild is T dependencyObject)
                        yield return dependencyObject;

                    // Matches are enqueued too, so matches nested inside other matches are also
                    // found.
                    logicalQueue.Enqueue(logicalChild);
                }
            }
        }
        
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(parent);
            while (queue.Count > 0)
            {
                var child = queue.Dequeue();
                    
                // Unlike the logical walk, the starting object itself is yielded when it matches.
                if(child is T childT)
                    yield return childT;

                var childrenCount = VisualTreeHelper.GetChildrenCount(child);
                for (var i = 0; i < childrenCount; i++)
                    queue.Enqueue(VisualTreeHelper.GetChild(child, i));
            }
        }
    }
}
