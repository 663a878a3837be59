/*
 * Turns an int into true when it is above one, so 2 gives true and 1 gives false. Converting back
 * leaves the source unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace UiPath.Studio.Plugin.Workflow.Testing.DataVariation.EntitiesFilters;

public class GreaterThanOneToBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => (int)value > 1;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => Binding.DoNothing;
}
