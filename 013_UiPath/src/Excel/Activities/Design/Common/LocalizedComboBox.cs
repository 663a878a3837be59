/*
 * Fills a WPF Selector with localized enum entries, either for every value or a given subset,
 * showing each entry's Name and binding selection to its Value. The extension class offers the
 * same calls on the selector itself.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using UiPath.Shared;

namespace UiPath.Excel.Activities.Design.Common
{
    internal static class LocalizedComboBox
    {
        internal static void SetDescriptions<T>(Selector selector) where T : struct
        {
            List<LocalizedEnum> textQualifierDescriptions = LocalizedEnum<T>.GetLocalizedValues();
            SetItems(selector, textQualifierDescriptions);
        }

        internal static void SetDescriptions<T>(Selector selector, IEnumerable<T> values) where T : struct
        {
            List<LocalizedEnum> textQualifierDescriptions = LocalizedEnum<T>.GetLocalizedValues(values);
            SetItems(selector, textQualifierDescriptions);
        }

        private static void SetItems(Selector selector, IEnumerable<LocalizedEnum> textQualifierDescriptions)
        {
            selector.ItemsSource = textQualifierDescriptions;
            selector.DisplayMemberPath = "Name";
            selector.SelectedValuePath = "Value";

            // When a value was already selected, the new entry whose Value matches it becomes
            // SelectedItem; object.Equals compares boxed enum values by value, and a value with no
            // match leaves the selection as it was.
            if (selector.SelectedValue != null)
            {
                LocalizedEnum localizedEnum = textQualifierDescriptions.
                    FirstOrDefault(le => object.Equals(le.Value, selector.SelectedValue));

                if (localizedEnum != null)
                {
                    selector.SelectedItem = localizedEnum;
                }
            }
        }
    }

    /// <summary>The same as <see cref="LocalizedComboBox"/>'s, called on the combo box.</summary>
    internal static class LocalizedComboBoxExtensions
    {
        internal static void SetDescriptions<T>(this Selector selector) where T : struct =>
            LocalizedComboBox.SetDescriptions<T>(selector);

        internal static void SetDescriptions<T>(this Selector selector, IEnumerable<T> values) where T : struct =>
            LocalizedComboBox.SetDescriptions(selector, values);
    }
}
