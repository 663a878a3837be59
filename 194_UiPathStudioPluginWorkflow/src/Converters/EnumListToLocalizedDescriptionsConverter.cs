/*
 * WPF converter that turns a list of enum values into their localized descriptions for display.
 * Converting back does nothing.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Converters
{
    public class EnumListToLocalizedDescriptionsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IEnumerable enums)
            {
                // Items that are not enums, and enums whose description comes back null, are
                // filtered out, so the result can be shorter than the input. The sequence is lazy
                // and is evaluated when the binding enumerates it.
                return enums?.Cast<object>()?.Select(op => op is Enum e ? e.LocalizedDescriptionAttribute() : null).Where(a => a != null) ?? Enumerable.Empty<string>();
            }

            return Enumerable.Empty<string>();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
