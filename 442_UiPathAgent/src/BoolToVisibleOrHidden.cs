/*
 * Converts a boolean binding value to a WPF Visibility, inverting it first when Invert is set;
 * true gives Visible and false gives Collapsed or Hidden according to Collapse.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace UiPath.Agent
{
    public class BoolToVisibleOrHidden : IValueConverter
    {
        public bool Collapse { get; set; }
        public bool Invert { get; set; }
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws if the bound value is null or not a bool.
            var b = (bool) value;
            if (Invert)
            {
                b = !b;
            }

            if (b)
            {
                return Visibility.Visible;
            }

            return Collapse ? Visibility.Collapsed : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Visible gives true; Hidden and Collapsed both give false, and Invert is not
            // applied on the way back.
            return (Visibility)value == Visibility.Visible;
        }
    }
}
