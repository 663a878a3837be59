/*
 * Parses DefaultCorner into a CornerRadius and rotates its corners clockwise to match the
 * WindowAlignment. Bottom turns it a quarter, Right a half and Left three quarters. Any other
 * alignment leaves it unchanged. These turns match the angles in RotateFrameworkElementConverter,
 * so the rounding follows the rotated shape. A value that is not a WindowAlignment passes through
 * unchanged.
 */
using System.Windows;
using System.Windows.Data;
using System;
using System.Globalization;
using UiPath.UIAutomationNext.Activities.Design.Enums;

namespace UiPath.ClipboardAI.Converters
{
    internal class RotateCornerRadiusConverter : IValueConverter
    {
        public string DefaultCorner { get; set; }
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
            CornerRadius d = (CornerRadius)new CornerRadiusConverter().ConvertFrom(null, culture, DefaultCorner);
            switch (alignment)
            {
                case WindowAlignment.Bottom:
                    // Example: "4,0,0,0" rounds only the top-left corner. After the quarter turn
                    // it becomes 0,4,0,0, so only the top-right is rounded.
                    d = new CornerRadius(d.BottomLeft, d.TopLeft, d.TopRight, d.BottomRight);
                    break;
                case WindowAlignment.Right:
                    d = new CornerRadius(d.BottomRight, d.BottomLeft, d.TopLeft, d.TopRight);
                    break;
                case WindowAlignment.Left:
                    // Example: "4,0,0,0" becomes 0,0,0,4, so only the bottom-left is rounded.
                    d = new CornerRadius(d.TopRight, d.BottomRight, d.BottomLeft, d.TopLeft);
                    break;
            }
            return d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }
}
