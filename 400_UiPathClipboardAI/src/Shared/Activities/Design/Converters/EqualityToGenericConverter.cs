using System;
using System.Globalization;
using System.Windows.Data;

namespace UiPath.Shared.Activities.Design.Converters
{
    /// <summary>
    /// Converts to <see cref="Equal"/> when the value equals the converter parameter (compared as text when the
    /// parameter comes from markup as a string), else to <see cref="NotEqual"/>.
    /// </summary>
    internal class EqualityToGenericConverter<T> : IValueConverter
    {
        public T Equal { get; set; }

        public T NotEqual { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => AreEqual(value, parameter) ? Equal : NotEqual;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => Binding.DoNothing;

        private static bool AreEqual(object value, object parameter)
        {
            if (Equals(value, parameter))
            {
                return true;
            }

            return value != null && parameter is string text
                && string.Equals(System.Convert.ToString(value, CultureInfo.InvariantCulture), text, StringComparison.Ordinal);
        }
    }
}
