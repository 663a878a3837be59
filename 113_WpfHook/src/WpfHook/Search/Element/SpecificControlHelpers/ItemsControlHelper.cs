using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using WpfHook.Reflection;

namespace WpfHook.Search.Element.SpecificControlHelpers
{
    static class ItemsControlHelper
    {
        /// <summary>
        /// The index of a child in its ItemsControl: of the item itself when it is in Items, else of
        /// the item whose generated container it is; null when it is neither.
        /// </summary>
        public static int? IndexInParent(ItemsControl parent, DependencyObject child)
        {
            if (parent == null || child == null)
                return null;
            int idx = parent.Items.IndexOf(child);
            if (idx < 0)
                idx = parent.ItemContainerGenerator.IndexFromContainer(child);
            return idx < 0 ? null : idx;
        }

        /// <summary>
        /// Makes the given items the list box's selection. A single-selection list box takes at most
        /// one item; otherwise the list box's own (protected) SetSelectedItems is called.
        /// </summary>
        public static bool ListBox_SetSelectedItems(ListBox lb, List<object> items)
        {
            if (lb.SelectionMode == SelectionMode.Single)
            {
                if (1 < items.Count)
                    return false;
                lb.SelectedItem = items.Count == 0 ? null : items[0];
                return true;
            }
            MethodInfo set = ReflectionUtils.GetMethod(typeof(ListBox), BindingFlags.NonPublic, "SetSelectedItems");
            if (set == null)
                return false;
            return (bool)set.Invoke(lb, new object[] { items });
        }
    }
}
