using System;
using System.Windows;
using System.Windows.Media;
using UiPath.Shared.Recorder.Design.Windows.Contracts;

namespace UiPath.Shared.Recorder.Design.Extensions
{
    /// <summary>
    /// Walks the WPF trees of the recorder's windows: the nearest ancestor or descendant of a type, and a window's
    /// native handle.
    /// </summary>
    internal static class VisualTreeExtensions
    {
        /// <summary>The nearest ancestor of the type (through the visual tree, else the logical one), or null.</summary>
        public static T GetParent<T>(this DependencyObject element) where T : DependencyObject
        {
            var current = element == null ? null : GetParentObject(element);
            while (current != null && current is not T)
            {
                current = GetParentObject(current);
            }

            return current as T;
        }

        /// <summary>The first descendant of the type that matches (breadth first through the visual tree), or null.</summary>
        public static T GetFirstChild<T>(this DependencyObject element, Func<T, bool> predicate = null) where T : DependencyObject
        {
            if (element == null)
            {
                return null;
            }

            var pending = new System.Collections.Generic.Queue<DependencyObject>();
            pending.Enqueue(element);
            while (pending.Count > 0)
            {
                var current = pending.Dequeue();
                var count = current is Visual || current is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetChildrenCount(current) : 0;
                for (var i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    if (child is T match && (predicate == null || predicate(match)))
                    {
                        return match;
                    }

                    pending.Enqueue(child);
                }
            }

            return null;
        }

        /// <summary>The window's native handle (made where it has none yet); false where none can be had.</summary>
        public static bool TryGetHandle(this IWindow window, out IntPtr handle)
        {
            handle = window?.EnsureHandle() ?? IntPtr.Zero;
            return handle != IntPtr.Zero;
        }

        private static DependencyObject GetParentObject(DependencyObject element)
            => (element is Visual || element is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(element) : null)
               ?? LogicalTreeHelper.GetParent(element)
               ?? (element as FrameworkElement)?.Parent;
    }
}
