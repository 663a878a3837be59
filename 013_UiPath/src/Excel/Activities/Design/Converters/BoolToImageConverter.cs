/*
 * A WPF value converter that turns a boolean, or a model property holding one, into an image. It
 * passes the True or False resource name to a shared resource-to-image converter. Converting back
 * leaves the source unchanged.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using System.Activities.Presentation.Model;

namespace UiPath.Excel.Activities.Design.Converters;

[ExcludeFromCodeCoverage]
internal class BoolToImageConverter : IValueConverter
{
    private static readonly ResourceToImageConverter s_toImageConverter = new ResourceToImageConverter();
    public string True { get; set; }
    public string False { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null)
        {
            // A null value returns the raw False string, not a converted image.
            return False;
        }

        try
        {
            bool boolVal;
            if (value is ModelProperty modelPropertyValue)
            {
                // The property's computed value is unboxed here, so a non-bool value throws and
                // falls to the catch below.
                boolVal = (bool)modelPropertyValue.ComputedValue;
            }
            else
            {
                boolVal = (bool)value;
            }

            var image = boolVal ? True : False;
            return s_toImageConverter.Convert(null, null, image, null);
        } catch(Exception ex)
        {
            // Any failure, cast or image lookup alike, is traced and returns the raw False string.
            System.Diagnostics.Trace.TraceError(ex.ToString());
            return False;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return System.Windows.Data.Binding.DoNothing;
    }
}
