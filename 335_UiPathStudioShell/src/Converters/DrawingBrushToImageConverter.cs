/*
 * Turns a bound DrawingBrush into a frozen DrawingImage built from a copy of the brush's drawing,
 * optionally recolored through the icon color converter. Any value that is not a DrawingBrush, and
 * any exception, yields null, and the exception is traced as an error. Converting back is not
 * supported.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using UiPath.Studio.App.Desktop.Utilities.Drawing;

namespace UiPath.Studio.Shell.Converters
{
    public sealed class DrawingBrushToImageConverter : IValueConverter
    {
        public bool UseTwoColorConverter { get; set; } = false;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return null;
                }

                if (!(value is DrawingBrush brush))
                {
                    return null;
                }

                // CloneCurrentValue gives the image its own drawing, so recoloring or freezing it
                // leaves the brush's drawing untouched.
                DrawingImage image = new DrawingImage()
                {
                    Drawing = brush.Drawing.CloneCurrentValue()
                };
                if (this.UseTwoColorConverter)
                {
                    image = new IconColorConverter().ConvertDrawingImage(image);
                }

                // A frozen image is read-only and can be shared across threads; an image that
                // cannot be frozen is returned unfrozen.
                if (image.CanFreeze)
                {
                    image.Freeze();
                }

                return image;
            }
            catch(Exception exc)
            {
                Trace.TraceError(exc.ToString());
                return null;
            }
        }

        /// <summary>
        /// Binding.DoNothing leaves the source unchanged when a two-way binding pushes a value
        /// back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => Binding.DoNothing;
    }
}
