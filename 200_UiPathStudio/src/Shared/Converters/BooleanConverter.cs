using System;
using System.Globalization;
using System.Windows.Data;

namespace UiPath.Studio.Shared.Converters
{
    /// <summary>
    /// Turns true into one value and anything else into the other; back, the true value gives true.
    /// </summary>
    public class BooleanConverter<T> : IValueConverter
    {
        public BooleanConverter(T trueValue, T falseValue)
        {
            True = trueValue;
            False = falseValue;
        }

        public T True { get; set; }

        public T False { get; set; }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool boolean && boolean ? True : False;

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is T typed && Equals(typed, True);
    }
}
