/*
 * Maps a WindowAlignment to a clockwise RotateTransform: 90 degrees for Bottom, 180 for Right, 270
 * for Left and 0 for any other alignment. A value that is not a WindowAlignment passes through
 * unchanged. Each call builds a new transform, so bound elements never share one instance.
 */
using System.Windows;
using System.Windows.Data;
using System;
using System.Globalization;
using System.Windows.Media;
using UiPath.UIAutomationNext.Activities.Design.Enums;

namespace UiPath.ClipboardAI.Converters
{
    class RotateFrameworkElementConverter : IValueConverter
    {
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
            var transform = new RotateTransform(0);
            switch (alignment)
            {
                case WindowAlignment.Bottom:
                    transform = new RotateTransform(90);
                    break;
                case WindowAlignment.Right:
                    transform = new RotateTransform(180);
                    break;
                case WindowAlignment.Left:
                    transform = new RotateTransform(270);
                    break;
            }
            return transform;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }
}
