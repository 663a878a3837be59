using System;
using System.Globalization;
using System.Windows.Data;

namespace UiPath.Shared.Activities.Design.Converters
{
    /// <summary>
    /// Converts a bool to one of two values (<see cref="True"/>, <see cref="False"/>) and back; a value that is no bool
    /// converts as false.
    /// </summary>
    public class BoolToGenericConverter<T> : IValueConverter
    {
        public T True { get; set; }

        public T False { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool b && b ? True : False;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is T t && Equals(t, True);
    }
}
