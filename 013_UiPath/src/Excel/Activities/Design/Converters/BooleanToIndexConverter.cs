/*
 * Maps a boolean to a selector index, true to 0 and anything else to 1, and maps an index back to
 * a boolean.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace UiPath.Excel.Activities.Design.Converters;

/// <summary>
/// Converts a boolean to 1 when False and to 0 when True
/// </summary>
public class BooleanToIndexConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var isValueBoolean = value is bool;
        bool boolVal = default;

        int val;
        if (isValueBoolean)
        {
            boolVal = (bool) value;
            val = 1;
        }
        else
        {
            val = 0;
        }
        // Trace: true gives val 1 and 1&1=1, so 0. False gives 1&0=0, so 1. A non-bool gives val
        // 0, so 1.
        return (val & (boolVal ? 1 : 0)) != 0 ? 0 : 1;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var isValueInt = value is int;
        if (isValueInt)
        {
            var intValue = (int) value;
            // Only the int 0 maps back to true. Every other int, and every non-int, gives false.
            return intValue == 0;
        }
        return false;
    }
}
