using System.Windows.Media;

namespace UiPath.Studio.App.Desktop.Utilities.Drawing
{
    /// <summary>
    /// Turns an icon into a two-color one: every solid color of its drawings becomes black (dark
    /// colors) or white (light ones), keeping its opacity.
    /// </summary>
    public sealed class IconColorConverter
    {
        /// <summary>A converted copy of the image; the image itself is left as it is.</summary>
        public DrawingImage ConvertDrawingImage(DrawingImage image)
        {
            var drawing = image?.Drawing?.CloneCurrentValue();
            if (drawing == null)
            {
                return image;
            }

            Convert(drawing);
            return new DrawingImage(drawing);
        }

        private static void Convert(System.Windows.Media.Drawing drawing)
        {
            switch (drawing)
            {
                case DrawingGroup group:
                    foreach (var child in group.Children)
                    {
                        Convert(child);
                    }

                    break;
                case GeometryDrawing geometry:
                    geometry.Brush = Convert(geometry.Brush);
                    if (geometry.Pen != null)
                    {
                        geometry.Pen.Brush = Convert(geometry.Pen.Brush);
                    }

                    break;
                case GlyphRunDrawing glyphs:
                    glyphs.ForegroundBrush = Convert(glyphs.ForegroundBrush);
                    break;
            }
        }

        private static Brush Convert(Brush brush)
        {
            if (!(brush is SolidColorBrush solid))
            {
                return brush;
            }

            var color = solid.Color;
            var luminance = (0.299 * color.R + 0.587 * color.G + 0.114 * color.B) / 255;
            var value = luminance < 0.5 ? (byte)0 : (byte)255;
            return new SolidColorBrush(Color.FromArgb(color.A, value, value, value)) { Opacity = solid.Opacity };
        }
    }
}
