/*
 * Shortens a bound list to the row budget given in the parameter and numbers each shown item.
 * Lists that fit are shown whole. Longer lists keep the first items, then an unnumbered row
 * counting the hidden ones, then the last two items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using UiPath.ClipboardAI.Properties;

namespace UiPath.ClipboardAI.Converters
{
    /// <summary>
    /// Converts items for the "See data table" view.
    /// </summary>
    internal class IndexedItemsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not IEnumerable items)
            {
                return value;
            }

            // A parameter that is not an integer means a budget of zero.
            if (!int.TryParse(parameter.ToString(), out var maxCount))
            {
                maxCount = 0;
            }

            var headerSkip = 2;
            var collectionItems = items.Cast<object>().ToList();
            // The head leaves three rows free, two for the tail and one for the summary row.
            var result = collectionItems.Take(maxCount - (headerSkip + 1)).Select((v, i) => new IndexedItem(++i, v)).ToList();
            if(result.Count == collectionItems.Count)
            {
                return result;
            }

            var tailSkip = headerSkip;
            if (collectionItems.Count > maxCount)
            {
                // Example: 10 items with a budget of 6 give rows 1 to 3, a summary of 5 hidden
                // rows, and then rows 9 and 10.
                result.Add(new IndexedItem(0, string.Format(UiPath_ClipboardAI.MoreRows, collectionItems.Count - maxCount + 1)));
            }
            else
            {
                // The list fits the budget but the head alone is too short. Up to three tail rows
                // continue the numbering, and no summary row is added.
                tailSkip = System.Math.Min(headerSkip + 1, collectionItems.Count - result.Count);
            }

            var skippedRows = collectionItems.Count - tailSkip;
            var tailItems = collectionItems.Skip(skippedRows).Take(tailSkip).Select((v, i) => new IndexedItem(skippedRows + i + 1, v));
            return result.Concat(tailItems).ToList();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }

    internal class IndexedItem
    {
        public IndexedItem(int index, object value)
        {
            // An index of 0 leaves the row unnumbered, as the summary row needs.
            this.Index = index > 0 ? $"{index}." : string.Empty;
            this.Value = value;
        }
        public string Index { get; }
        public object Value { get; }
    }
}
