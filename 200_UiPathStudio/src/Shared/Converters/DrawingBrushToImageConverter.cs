/*
 * Binding converter that turns a DrawingBrush into a frozen DrawingImage, or into an Image control
 * holding that image when the parameter is "MenuItemIcon". A null value, a value that is not a
 * brush, or any exception yields null. ConvertBack leaves the source unchanged.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using UiPath.Studio.App.Desktop.Utilities.Drawing;

namespace UiPath.Studio.Shared.Converters
{
    public class DrawingBrushToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return null;
                }

                if (!(value is DrawingBrush drawingBrush))
                {
                    return null;
                }

                DrawingImage drawingImage =  new DrawingImage();
                // Clones the drawing, because freezing the image also freezes its Drawing, and the
                // brush's own drawing must stay modifiable. A brush with a null Drawing throws
                // here and the catch returns null.
                drawingImage.Drawing = drawingBrush.Drawing.CloneCurrentValue();
                if (drawingImage.CanFreeze)
                {
                    drawingImage.Freeze();
                }

                // string.Equals(object) is false for a null or non-string parameter.
                if ("MenuItemIcon".Equals(parameter))
                {
                    return new Image {Source = drawingImage};
                }

                return drawingImage;
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
