/*
 * A two-way converter that negates a boolean in both directions and returns false for null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace UiPath.Excel.Activities.Design.Converters;

public class BooleanNotConverter : IValueConverter
{
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value != null)
        {
            // The unchecked cast throws InvalidCastException for any non-bool value.
            return !(bool) value;
        }
        return false;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)

    {
        if (value != null)
        {
            return !(bool) value;
        }
        return false;
    }

    #endregion
}
