/*
 * WPF converter between an enum value and its localized description. Converting back searches the
 * target enum type for the value whose description matches the text.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Converters
{
    public class EnumLocalizedValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Input that is not an enum, null included, leaves the target unchanged.
            if (!(value is Enum e))
                return Binding.DoNothing;

            return e.LocalizedDescriptionAttribute();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is cast straight to string, and targetType must be an enum type for
            // Enum.GetValues to work. The first value whose description matches wins, and no match
            // returns DoNothing.
            string targetString = (string)value;

            foreach (Enum item in Enum.GetValues(targetType))
            {
                if (item.LocalizedDescriptionAttribute() == targetString)
                    return item;
            }

            return Binding.DoNothing;
        }
    }
}
