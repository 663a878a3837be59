/*
 * A WPF converter that binds radio buttons to an enum value: a button shows as checked when the
 * bound value equals its ConverterParameter, and checking it writes that parameter back.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace UiPath.Activities.System.Design.Converters
{
    public class EnumToRadioButtonConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unchecking yields null rather than any enum value. A null source value in Convert
            // also yields null, not false.
            return value != null && value.Equals(true) ? parameter : null;
        }
    }
}
