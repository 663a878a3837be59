/*
 * Parses DefaultThickness and rotates its sides clockwise by the same turns used for corners and
 * elements: a quarter for Bottom, a half for Right and three quarters for Left. Any other
 * alignment keeps the sides as they are, and a value that is not a WindowAlignment passes through
 * unchanged.
 */
using System.Windows;
using System.Windows.Data;
using System;
using System.Globalization;
using UiPath.UIAutomationNext.Activities.Design.Enums;

namespace UiPath.ClipboardAI.Converters
{
    /// <summary>
    /// Rotate a <see cref="Thickness"/>. Use in combination with <see cref="WindowAlignment"/>.
    /// </summary>
    internal class RotateThicknessConverter : IValueConverter
    {
        public string DefaultThickness { get; set; }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            WindowAlignment alignment;
            if (value is WindowAlignment)
            {
                alignment = (WindowAlignment)value;
            }
            else
            {
                return value;
            }
            Thickness d = (Thickness)new ThicknessConverter().ConvertFrom(null, culture, DefaultThickness);
            switch (alignment)
            {
                case WindowAlignment.Bottom:
                    // Example: "1,2,3,4" (left, top, right, bottom) becomes 4,1,2,3, so the old
                    // left side moves to the top.
                    d = new Thickness(d.Bottom, d.Left, d.Top, d.Right);
                    break;
                case WindowAlignment.Right:
                    d = new Thickness(d.Right, d.Bottom, d.Left, d.Top);
                    break;
                case WindowAlignment.Left:
                    // Example: "1,2,3,4" becomes 2,3,4,1, so the old top side moves to the left.
                    d = new Thickness(d.Top, d.Right, d.Bottom, d.Left);
                    break;
            }
            return d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }
}
