/*
 * Computes a horizontal tooltip offset that centers a tooltip over its placement target, from two
 * widths supplied by a multi-binding. The sign flips when SystemParameters.MenuDropAlignment is
 * true, that is, when the system right-aligns menus.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace UiPath.ClipboardAI.Themes.Apollo.Converters;

internal class CenterToolTipConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // If either input is still unset, the converter returns NaN instead of failing the double
        // casts below.
        if (values.FirstOrDefault(v => v == DependencyProperty.UnsetValue) is not null)
        {
            return double.NaN;
        }

        var placementTargetWidth = (double)values[0];
        var toolTipWidth = (double)values[1];

        // A target of 100 and a tooltip of 60 give (100 - 60) / 2 = 20, or -20 when
        // MenuDropAlignment is true.
        return (SystemParameters.MenuDropAlignment ? -1 : 1) * ((placementTargetWidth - toolTipWidth) / 2);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        return [];
    }
}
