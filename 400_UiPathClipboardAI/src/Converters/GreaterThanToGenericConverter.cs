using System;
using System.Globalization;
using System.Windows.Data;

namespace UiPath.ClipboardAI.Converters
{
    /// <summary>
    /// Converts to <see cref="True"/> when the numeric value is greater than the converter parameter (0 when there is
    /// none), else to <see cref="False"/>; a value that is no number converts to <see cref="False"/>.
    /// </summary>
    internal class GreaterThanToGenericConverter<T> : IValueConverter
    {
        public T True { get; set; }

        public T False { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!TryGetNumber(value, out var number))
            {
                return False;
            }

            var threshold = TryGetNumber(parameter, out var limit) ? limit : 0d;
            return number > threshold ? True : False;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => Binding.DoNothing;

        private static bool TryGetNumber(object value, out double number)
        {
            number = 0;
            return value switch
            {
                null => false,
                string text => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number),
                IConvertible convertible when value is not bool => TryConvert(convertible, out number),
                _ => false,
            };
        }

        private static bool TryConvert(IConvertible convertible, out double number)
        {
            try
            {
                number = convertible.ToDouble(CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException)
            {
                number = 0;
                return false;
            }
        }
    }
}
