/*
 * Converts between a MacroSetting and its localized display entry for WPF bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using UiPath.Excel;
using UiPath.Shared;

namespace UiPath.Excel.Activities.Design.Converters
{
    public class MacroSettingEnumToValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            MacroSetting macroSetting;
            if (value is MacroSetting)
            {
                macroSetting = (MacroSetting)value;
            }
            else
            {
                // Anything other than a MacroSetting, null included, leaves the binding target
                // unchanged.
                return Binding.DoNothing;
            }

            return LocalizedEnum<MacroSetting>.GetLocalizedValue(macroSetting);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var localized = value as LocalizedEnum;
            if (localized == null)
            {
                return null;
            }

            // The cast unboxes Value, so an entry holding another type throws
            // InvalidCastException; non-LocalizedEnum input gives null.
            return (MacroSetting)localized.Value;
        }
    }
}
