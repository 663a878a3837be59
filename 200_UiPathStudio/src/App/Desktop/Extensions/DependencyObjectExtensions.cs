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

        private static DependencyObject GetParentObject(DependencyObject element)
            => LogicalTreeHelper.GetParent(element)
               ?? (element is Visual || element is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(element) : null);
    }
}
