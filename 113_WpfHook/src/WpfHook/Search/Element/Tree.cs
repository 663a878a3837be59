using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace WpfHook.Search.Element
{
    /// <summary>
    /// Walks the WPF trees: the visual tree where the object is a visual, else the logical tree.
    /// </summary>
    static class Tree
    {
        public static DependencyObject Logical_GetParent(DependencyObject d)
        {
            return d == null ? null : LogicalTreeHelper.GetParent(d);
        }

        static bool IsVisual(DependencyObject d)
        {
            return d is Visual || d is Visual3D;
        }

        public static DependencyObject GetParent(DependencyObject d)
        {
            if (d == null)
                return null;
            if (IsVisual(d))
                return VisualTreeHelper.GetParent(d) ?? LogicalTreeHelper.GetParent(d);
            return LogicalTreeHelper.GetParent(d);
        }

        public static List<DependencyObject> GetChildren(DependencyObject d)
        {
            var ret = new List<DependencyObject>();
            if (d == null)
                return ret;
            if (IsVisual(d))
            {
                int count = VisualTreeHelper.GetChildrenCount(d);
                for (int i = 0; i < count; i++)
                    ret.Add(VisualTreeHelper.GetChild(d, i));
            }
            else
            {
                foreach (var child in LogicalTreeHelper.GetChildren(d))
                    if (child is DependencyObject dobj)
                        ret.Add(dobj);
            }
            return ret;
        }
    }
}
