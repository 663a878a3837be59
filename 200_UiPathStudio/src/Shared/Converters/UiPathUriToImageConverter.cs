/*
 * Resolves an icon identifier taken from the parameter, or from the bound value when there is no
 * parameter, into a DrawingBrush through DrawingBrushHelper.FromUiPathUri. It returns the brush
 * when the target property is a DrawingBrush and a frozen DrawingImage otherwise. Exceptions are
 * logged and yield null.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using UiPath.Studio.App.Desktop.Utilities.Drawing;

namespace UiPath.Studio.Shared.Converters
{
    public class UiPathUriToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string wildCard = parameter?.ToString() ?? value?.ToString();

                var drawingBrush = DrawingBrushHelper.FromUiPathUri(wildCard);

                if (targetType == typeof(DrawingBrush))
                {
                    return drawingBrush;
                }

                // A null brush becomes null, because ToFrozenDrawingImage returns null for it.
                return drawingBrush.ToFrozenDrawingImage();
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
