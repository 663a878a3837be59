/*
 * Simulates a click on a combo box drop-down item without raising mouse input. It sets the logical
 * parent ComboBox's SelectedIndex to the item's index and then closes the drop-down. A simulator
 * is created only for a ComboBoxItem whose logical parent is a ComboBox with its drop-down open at
 * creation time.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using WpfHook.Search.Element;

namespace WpfHook.EventSimulator.Internals.Wpf
{
    class _ComboBoxItem : Simulator
    {
        /// <summary>
        /// Typed as ListBoxItem, but it always holds the ComboBoxItem that the creator matched.
        /// </summary>
        ListBoxItem comboBoxItem;
        public static Simulator.CreatorFunc Creator()
        {
            // Returns null, meaning no simulator, when the element is not a ComboBoxItem or its
            // parent drop-down is closed.
            return (ctrl) =>
            {
                var cbi = ctrl.Elem as ComboBoxItem;
                if (cbi == null || !ParentIsOpenComboBox(cbi))
                    return null;
                return new _ComboBoxItem() { comboBoxItem = cbi };
            };
        }

        public static Type[] HandlingTypes()
        {
            return new Type[] { typeof(ComboBoxItem) };
        }
        static bool ParentIsOpenComboBox(ComboBoxItem cbi)
        {
            var cb = Tree.Logical_GetParent(cbi) as ComboBox;
            return cb != null && cb.IsDropDownOpen;
        }

        /// <summary>
        /// The answer depends only on whether modifiers is None. No other property of the item is
        /// consulted.
        /// </summary>
        public override bool? HasClick(ModifierKeys modifiers)
        {
            return SimulatorExtensions.False2Null(SimulatorExtensions.IsNone(modifiers));
        }

        /// <summary>
        /// Ignores modifiers and looks up the parent again at click time. It returns false when the
        /// parent is no longer a ComboBox or the item's index cannot be found, and in that case
        /// nothing is changed.
        /// </summary>
        public override bool DoClick(ModifierKeys modifiers)
        {
            var parent = Tree.Logical_GetParent(comboBoxItem) as ComboBox;
            if (parent != null)
            {
                var indexInParent = global::WpfHook.Search.Element.SpecificControlHelpers.ItemsControlHelper.IndexInParent(parent, comboBoxItem);
                if (indexInParent != null)
                {
                    parent.SelectedIndex = indexInParent.Value;
                    parent.IsDropDownOpen = false;
                    return true;
                }
            }
            return false;
        }

    }
}
