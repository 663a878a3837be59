using System.Windows.Controls;
using System.Windows.Media;

namespace UiPath.Studio.App.Desktop.Utilities.Drawing
{
    public static class DrawingExtensionMethods
    {
        /// <summary>
        /// Unlike DrawingBrushToImageConverter, this shares the brush's Drawing without cloning it.
        /// A null brush gives null.
        /// </summary>
        public static DrawingImage ToFrozenDrawingImage(this DrawingBrush brush)
        {
            if (brush == null)
            {
                return null;
            }

            DrawingImage drawingImage =
                new DrawingImage {Drawing = brush.Drawing};

            if (drawingImage.CanFreeze)
            {
                drawingImage.Freeze();
            }

            return drawingImage;
        }

        /// <summary>
        /// The image as a control, for places that take a UIElement (a menu item's icon); null for null.
        /// </summary>
        public static Image ToImage(this DrawingImage drawingImage)
        {
            return drawingImage == null ? null : new Image {Source = drawingImage};
        }

        /// <summary>
        /// The brush's drawing as a small (16 by 16) image control, for a menu item's icon; null for null.
        /// </summary>
        public static Image ToSmallImage(this DrawingBrush brush)
        {
            var image = brush.ToFrozenDrawingImage().ToImage();
            if (image != null)
            {
                image.Width = 16;
                image.Height = 16;
            }

            return image;
        }
    }
}
