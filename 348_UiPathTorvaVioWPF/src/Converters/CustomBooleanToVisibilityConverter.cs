/*
 * Turns a bool into one of two Visibility values held in dependency properties, Visible for true
 * and Collapsed for false by default, so XAML can for instance set FalseValue to Hidden.
 * Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace UiPath.TorvaVio.WPF.Converters
{
    /// <summary>
    /// Deriving from DependencyObject lets TrueValue and FalseValue be set or bound from XAML.
    /// </summary>
    internal class CustomBooleanToVisibilityConverter : DependencyObject, IValueConverter
    {
        public static readonly DependencyProperty TrueValueProperty = DependencyProperty.Register(nameof(TrueValue), typeof(Visibility), typeof(CustomBooleanToVisibilityConverter), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty FalseValueProperty = DependencyProperty.Register(nameof(FalseValue), typeof(Visibility), typeof(CustomBooleanToVisibilityConverter), new PropertyMetadata(Visibility.Collapsed));

        public Visibility TrueValue
        {
            get => (Visibility)GetValue(TrueValueProperty);
            set => SetValue(TrueValueProperty, value);
        }

        public Visibility FalseValue
        {
            get => (Visibility)GetValue(FalseValueProperty);
            set => SetValue(FalseValueProperty, value);
        }

        /// <summary>
        /// The value must be a bool: a null or non-bool source throws on the cast instead of
        /// falling back to FalseValue.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
