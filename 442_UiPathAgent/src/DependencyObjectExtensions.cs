/*
 * Walks the WPF visual tree below an element depth-first and lazily yields every descendant of the
 * requested type.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace UiPath.Agent
{
    public static class DependencyObjectExtensions
    {
        public static IEnumerable<T> GetChildrenOfType<T>(this DependencyObject dependencyObject) where T : DependencyObject
        {
            if (dependencyObject != null)
            {
                // A null root yields an empty sequence; each child is yielded before its own
                // descendants, in child-index order, and matching children are still searched
                // further.
                int count = VisualTreeHelper.GetChildrenCount(dependencyObject);
                for (int i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(dependencyObject, i);
                    if (child is T instance)
                        yield return instance;

                    foreach (T instanceOfChild in GetChildrenOfType<T>(child))
                        yield return instanceOfChild;
                }
            }
        }
    }
}
