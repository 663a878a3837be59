/*
 * Shows an element only when the bound LocalizedEnum's value equals the DeleteRowsOption passed as
 * the converter parameter. It works one way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace UiPath.Excel.Activities.Design.Converters;

internal class DeleteRowsOptionToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
        if (value == null)
        {
            // Binding.DoNothing leaves the target's current visibility untouched while no value is
            // bound.
            return Binding.DoNothing;
        }

        // The value must be a LocalizedEnum; any other type throws InvalidCastException.
        var parameterAsLocalizedEnum = (UiPath.Shared.LocalizedEnum) value;
        if (parameter is DeleteRowsOption)
        {
            var parameterAsDeleteRowsOption = (DeleteRowsOption) parameter;
            return parameterAsLocalizedEnum.Value.Equals(parameterAsDeleteRowsOption) ? Visibility.Visible : Visibility.Collapsed;
        }

        // Any parameter that is not a DeleteRowsOption, including null, throws.
        throw new ArgumentOutOfRangeException(nameof(parameter));
    }

    public object ConvertBack(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
