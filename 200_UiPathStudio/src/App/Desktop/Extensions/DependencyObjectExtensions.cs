using System;
using System.Collections.Generic;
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
        /// The elements of type T below the element in the visual tree, depth first, that the
        /// condition (where given) accepts.
        /// </summary>
        public static IEnumerable<T> GetChildren<T>(this DependencyObject element, Func<T, bool> condition = null) where T : DependencyObject
        {
            var count = VisualTreeHelper.GetChildrenCount(element);
            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T match && (condition == null || condition(match)))
                {
                    yield return match;
                }

                foreach (var descendant in child.GetChildren(condition))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>The first of GetChildren; null when there is none.</summary>
        public static T GetFirstChildOfType<T>(this DependencyObject element, Func<T, bool> condition = null) where T : DependencyObject
        {
            foreach (var child in element.GetChildren(condition))
            {
                return child;
            }

            return null;
        }

        private static DependencyObject GetParentObject(DependencyObject element)
            => LogicalTreeHelper.GetParent(element)
               ?? (element is Visual || element is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(element) : null);
    }
}
