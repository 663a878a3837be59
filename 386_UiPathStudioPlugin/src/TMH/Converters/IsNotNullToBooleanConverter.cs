/*
 * A one-way binding converter that gives true for any non-null value and false for null.
 * ConvertBack always throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace UiPath.Studio.Plugin.TMH.Converters
{
    public class IsNotNullToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value != null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
