/*
 * A WPF binding converter that passes a boolean through unchanged and turns anything else, null
 * included, into false. ConvertBack applies the same rule, so both directions always produce a
 * bool.
 */
using System;
using System.Windows.Data;

namespace UiPath.Shared.Activities.Design.Converters
{
    internal class NullToBooleanConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch (value)
            {
                case bool b:
                    return b;
                default:
                    return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch (value)
            {
                case bool b:
                    return b;
                default:
                    return false;
            }
        }
    }
}
