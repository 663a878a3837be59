/*
 * Binds an enum property to a bool, such as a radio button's IsChecked. The string parameter names
 * the enum member that stands for true.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace UiPath.Studio.Shared.Converters
{
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var enumValue = parameter as string;
            if (enumValue == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // Values that are not defined members, such as combined flags, give UnsetValue. A null
            // value throws at GetType, because nothing here catches it.
            if (!Enum.IsDefined(value.GetType(), value))
            {
                return DependencyProperty.UnsetValue;
            }

            // A parameter that Enum.Parse cannot read throws ArgumentException, and nothing here
            // catches it.
            var output = Enum.Parse(value.GetType(), enumValue);
            return output.Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var enumValue = parameter as string;
            var convert = (bool)value;
            object outValue;
            if (enumValue == null || !convert)
            {
                try
                {
                    // Parsing "0" gives the zero value even when the enum has no member with that
                    // value. A targetType that is not an enum, such as a nullable enum, throws and
                    // falls back to UnsetValue.
                    outValue = Enum.Parse(targetType, "0");
                }
                catch (Exception)
                {
                    outValue = DependencyProperty.UnsetValue;
                }
            }
            else
            {
                return Enum.Parse(targetType, enumValue);
            }
            return outValue;
        }
    }
}
