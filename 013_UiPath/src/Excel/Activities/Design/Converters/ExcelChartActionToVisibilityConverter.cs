using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace UiPath.Excel.Activities.Design.Converters;

internal class ExcelChartActionToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
        if (value == null)
        {
            return Binding.DoNothing;
        }

        if (parameter is ExcelChartAction)
        {
            var parameterAsDeleteRowsOption = (ExcelChartAction) parameter;
            // Equals on a boxed enum is true only for the same enum type and member, so an int
            // with the same number gives Collapsed.
            return value.Equals(parameterAsDeleteRowsOption) ? Visibility.Visible : Visibility.Collapsed;
        }

        throw new ArgumentOutOfRangeException(nameof(parameter));
    }

    public object ConvertBack(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
