using System.Windows;
using System.Windows.Media;

namespace UiPath.Studio.App.Desktop.Extensions
{
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// The nearest element of type T above the element, through the logical tree where it has a
        /// parent there, else through the visual tree; null when there is none.
        /// </summary>
        public static T GetParent<T>(this DependencyObject element) where T : DependencyObject
        {
            var parent = GetParentObject(element);
            while (parent != null && !(parent is T))
            {
                parent = GetParentObject(parent);
            }

            return parent as T;
        }

        /// <summary>
        /// The first element of type T below the element in the visual tree, searched breadth
        /// first; null when there is none.
        /// </summary>
        public static T GetFirstChildOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            var queue = new System.Collections.Generic.Queue<DependencyObject>();
            queue.Enqueue(element);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                var count = current is Visual || current is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetChildrenCount(current) : 0;
                for (var i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    if (child is T found)
                    {
                        return found;
                    }

                    queue.Enqueue(child);
                }
            }

            return null;
        }

        private static DependencyObject GetParentObject(DependencyObject element)
            => LogicalTreeHelper.GetParent(element)
               ?? (element is Visual || element is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(element) : null);
    }
}
