/*
 * Wraps a brush from the icons service in a frozen square drawing, and returns that same image for
 * every request.
 */
using System.Windows;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Autocomplete
{
    internal class ResourceBrushImageSourceProvider : IImageSourceProvider
    {
        private readonly DrawingImage _imageSource;

        public ResourceBrushImageSourceProvider(IResourceIconsService iconsService, string brushKey)
        {
            _imageSource = new DrawingImage
            {
                Drawing = new GeometryDrawing(iconsService.GetBrushFromKey(brushKey), new Pen(), new RectangleGeometry(new Rect(0, 0, 400, 400)))
            };

            // Freezing makes the image immutable, so the single instance can be shared by every
            // caller.
            _imageSource.Freeze();
        }

        public ImageSource GetImageSource()
        {
            return _imageSource;
        }
    }
}
