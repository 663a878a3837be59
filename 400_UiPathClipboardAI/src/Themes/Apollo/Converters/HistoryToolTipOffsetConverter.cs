/*
 * Centers a tooltip over its target the same way as the centering converter, then pulls it back so
 * its right edge never passes the target's right edge. An unset input yields NaN.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace UiPath.ClipboardAI.Themes.Apollo.Converters;

internal class HistoryToolTipOffsetConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values.FirstOrDefault(v => v == DependencyProperty.UnsetValue) is not null)
        {
            return double.NaN;
        }

        var placementTargetWidth = (double)values[0];
        var toolTipWidth = (double)values[1];

        var offset = (SystemParameters.MenuDropAlignment ? -1 : 1) * ((placementTargetWidth - toolTipWidth) / 2);

        // This branch runs exactly when the tooltip is wider than the target. For example, a
        // target of 60 and a tooltip of 100 give -20, and -20 + 100 = 80 > 60, so the offset
        // becomes 60 - 100 = -40 and the right edges line up.
        if (offset + toolTipWidth > placementTargetWidth)
        {
            offset = placementTargetWidth - toolTipWidth;
        }

        return offset;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        return [];
    }
}
