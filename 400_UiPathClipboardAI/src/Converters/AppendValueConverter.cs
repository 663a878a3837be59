/*
 * Converts a bound value for WPF display by putting the converter parameter in front of it. It
 * works one way only, because ConvertBack returns Binding.DoNothing and so never writes back to
 * the source.
 */
using System.Globalization;
using System.Windows.Data;

namespace UiPath.ClipboardAI.Converters;

internal class AppendValueConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // If either the value or the parameter is null, the value is returned unchanged, even when
        // it is null itself.
        if (value == null || parameter == null)
        {
            return value!;
        }

        return $"{parameter}{value}";
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return Binding.DoNothing;
    }
}
