using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace UiPath.ClipboardAI.Converters
{
    /// <summary>
    /// Checks if Value is Array and is not null. it returns the True value if array Length is greater than zero
    /// </summary>
    class ArrayToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Visibility If Array Length greater than zero
        /// </summary>
        public Visibility True { get; set; }

        /// <summary>
        /// Visibility If Array Length not greater than zero
        /// </summary>
        public Visibility False { get; set; } = Visibility.Collapsed;

        /// <summary>
        /// Visible value for any non-null array with at least one element; everything else,
        /// including null, non-array collections and empty arrays, maps to False.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Array array && array.Length > 0)
            {
                return this.True;
            }
            
            return this.False;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }
}
