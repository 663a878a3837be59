/*
 * Strips surrounding double quotes for display and adds them back when the edited value is written
 * to the source.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace UiPath.TorvaVio.WPF.Converters
{
    internal class QuotedStringToUnquotedStringConverter : DependencyObject, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertFromQuotedString(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertToQuotedString(value?.ToString());
        }

        public static string ConvertToQuotedString(string mappedId) => $"\"{mappedId}\"";

        /// <summary>
        /// Trim removes any number of leading and trailing quotes, so ""id"" gives id; null stays
        /// null here, while ConvertToQuotedString turns null into a bare pair of quotes.
        /// </summary>
        public static string ConvertFromQuotedString(string mappedId) => mappedId?.Trim('"');
    }
}
