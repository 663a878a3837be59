using UiPath.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace UiPath.Shared.Activities.Design.Localization
{
    /// <summary>
    /// Combo boxes that have as Item ItemsSource the enum values 
    /// must be localized through this class
    /// </summary>
    internal static class LocalizedComboBox
    {
        /// <summary>
        /// Sets the selector to use all instances of the given type
        /// </summary>
        /// <typeparam name="T">The enum type</typeparam>
        /// <param name="selector">The selector to configure</param>
        internal static void SetDescriptions<T>(this Selector selector) where T : struct
        {
            var selected = LocalizedEnum<T>.GetLocalizedValues();
            selector.ItemsSource = selected;
            // Items show their translated Name while SelectedValue carries the underlying enum
            // Value.
            selector.DisplayMemberPath = nameof(LocalizedEnum.Name);
            selector.SelectedValuePath = nameof(LocalizedEnum.Value);
        }

        /// <summary>
        /// Sets the selector to use all instances of the given type, 
        /// except from the ones given as parameter
        /// </summary>
        /// <typeparam name="T">The enum type</typeparam>
        /// <param name="selector">The selector to configure</param>
        /// <param name="excludedValues">The values to exclude from the selector</param>
        internal static void SetDescriptionsWithoutValues<T>(Selector selector, params T[] excludedValues) where T : struct
        {
            var selected = LocalizedEnum<T>.GetLocalizedValues();

            // A null or empty exclusion list leaves every localized value in the selector, as
            // SetDescriptions does.
            if (!excludedValues.IsNullOrEmpty()) 
            {
                var valuesToExclude = excludedValues.Select(v => v as Enum); 
                // Each selected value is boxed to Enum and compared through Equals, so matching
                // goes by enum value; with a Select that is not materialized, the exclusions are
                // walked again for every entry.
                var filtered = selected.Where(v => !valuesToExclude.Contains(v.Value)).ToList();
                // The filter was materialized just before, so clearing the list that selected
                // refers to cannot cut short the enumeration it feeds.
                selected.Clear();
                selected.AddRange(filtered);
            }

            selector.ItemsSource = selected;
            selector.DisplayMemberPath = nameof(LocalizedEnum.Name);
            selector.SelectedValuePath = nameof(LocalizedEnum.Value);
        }

        /// <summary>
        /// Sets the selector to exclusively display the given values
        /// </summary>
        /// <typeparam name="T">The enum type</typeparam>
        /// <param name="selector">The selector to configure</param>
        /// <param name="allowedValues">The values to allow in the selector</param>
        internal static void SetDescriptionsOnlyWithValues<T>(Selector selector, params T[] allowedValues) where T : struct
        {
            // A null or empty allowed list leaves the selector untouched, so it keeps whatever
            // items it had before; it is not cleared.
            if (!allowedValues.IsNullOrEmpty())
            {
                var valuesToAllow = allowedValues.Select(v => v as Enum);
                // This query is deferred: it runs when the selector enumerates it and again on
                // each enumeration, not here.
                var filtered = LocalizedEnum<T>.GetLocalizedValues().Where(v => valuesToAllow.Contains(v.Value));
                
                selector.ItemsSource = filtered;
                selector.DisplayMemberPath = nameof(LocalizedEnum.Name);
                selector.SelectedValuePath = nameof(LocalizedEnum.Value);
            }                
        }
    }
}
