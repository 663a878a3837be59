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
    }
}
