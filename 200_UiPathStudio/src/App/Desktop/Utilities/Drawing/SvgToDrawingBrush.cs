using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Svg;

namespace UiPath.Studio.App.Desktop.Utilities.Drawing
{
    /// <summary>
    /// Turns an SVG image (an activity's icon from its package) into a WPF drawing: the served Svg
    /// library renders the document, and the picture becomes the drawing's image.
    /// </summary>
    public static class SvgToDrawingBrush
    {
        /// <summary>Reads SVG documents into drawings.</summary>
        public static SvgDrawingReader DefaultReader { get; } = new SvgDrawingReader();

        /// <summary>The drawing as a frozen image; null for null.</summary>
        public static DrawingImage CleanUpRootGroup(DrawingGroup drawing)
        {
            if (drawing == null)
            {
                return null;
            }

            var image = new DrawingImage(drawing);
            if (image.CanFreeze)
            {
                image.Freeze();
            }

            return image;
        }
    }

    public sealed class SvgDrawingReader
    {
        /// <summary>The SVG document of the stream, rendered at its own size, as a drawing; an invalid document throws.</summary>
        public DrawingGroup Read(Stream stream)
        {
            var document = SvgDocument.Open<SvgDocument>(stream);
            using (var bitmap = document.Draw())
            using (var png = new MemoryStream())
            {
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                png.Position = 0;
                var source = BitmapFrame.Create(png, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                var group = new DrawingGroup();
                group.Children.Add(new ImageDrawing(source, new Rect(0, 0, source.PixelWidth, source.PixelHeight)));
                return group;
            }
        }
    }
}
