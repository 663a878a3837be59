/*
 * WPF converter that shortens long descriptions made of '>'-separated parts. It keeps the text up
 * to just after the first '>' and the text from just before the second-to-last '>', joined by
 * "...". Non-strings, strings of 70 characters or fewer, and texts with fewer than two '>' pass
 * through unchanged. ConvertBack throws, so only one-way bindings work.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace UiPath.Studio.App.Desktop.Converters
{
    public class DescriptionTruncateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string description && description.Length > 70)
            {
                var firstOccurenceIndex = description.IndexOf('>');
                var lastOccurenceIndex = description.LastIndexOf('>');

                if (firstOccurenceIndex == -1 ||
                    lastOccurenceIndex == -1 ||
                    firstOccurenceIndex == lastOccurenceIndex)
                {
                    return value;
                }

                var lastButOneOccurenceIndex = description.LastIndexOf('>', lastOccurenceIndex - 1);

                if (lastButOneOccurenceIndex != -1)
                {
                    // Example with "a > b > c > d": the first '>' is at 2 and the second-to-last
                    // at 6. The first piece is "a > " and the tail from index 5 is " > c > d", so
                    // the result is "a > ... > c > d".
                    return description.Substring(0, firstOccurenceIndex + 2) + "..." + description.Substring(lastButOneOccurenceIndex - 1, description.Length - lastButOneOccurenceIndex + 1);
                }

                return value;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
