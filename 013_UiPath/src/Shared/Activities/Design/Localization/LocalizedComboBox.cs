/*
 * Fills a WPF Selector, such as a combo box, with the localized entries of enum T. Each item shows
 * its Name, and the item's Value becomes the selector's SelectedValue. The three methods differ
 * only in which entries they keep: all of them, all except an excluded set, or only an allowed
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;
using UiPath.Shared;

namespace UiPath.Shared.Activities.Design.Localization
{
    internal static class LocalizedComboBox
    {
        internal static void SetDescriptions<T>(Selector selector) where T : struct
        {
            var list = LocalizedEnum<T>.GetLocalizedValues();

            selector.ItemsSource = list;
            selector.DisplayMemberPath = "Name";
            selector.SelectedValuePath = "Value";
        }

        internal static void SetDescriptionsWithoutValues<T>(Selector selector, params T[] excludedValues) where T : struct
        {
            var list = LocalizedEnum<T>.GetLocalizedValues();

            if (!excludedValues.IsNullOrEmpty())
            {
                var valuesToExclude = excludedValues.Select(v => v as Enum);

                var listToKeep = list.Where(v => !valuesToExclude.Contains(v.Value)).ToList();
                // The filtered entries are materialized with ToList before Clear, because the
                // Where query reads list and would otherwise see it already emptied; the list is
                // then refilled in place.
                list.Clear();
                list.AddRange(listToKeep);
            }

            selector.ItemsSource = list;
            selector.DisplayMemberPath = "Name";
            selector.SelectedValuePath = "Value";
        }

        internal static void SetDescriptionsOnlyWithValues<T>(Selector selector, params T[] allowedValues) where T : struct
        {

            // When IsNullOrEmpty is true, nothing is assigned, so the selector keeps whatever
            // ItemsSource and paths it already had.
            if (!allowedValues.IsNullOrEmpty())
            {
                var valuesToAllow = allowedValues.Select(v => v as Enum);

                var list = LocalizedEnum<T>.GetLocalizedValues().Where(v => valuesToAllow.Contains(v.Value)).Select(v=>v);

                selector.ItemsSource = list;
                selector.DisplayMemberPath = "Name";
                selector.SelectedValuePath = "Value";
            }
        }
    }
}
