using System.Windows.Media;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// The studio's icons, looked up by resource key.
    /// </summary>
    public interface IResourceIconsService
    {
        DrawingBrush GetBrushFromKey(string key);

        DrawingImage GetDrawingImageFromKey(string key);
    }
}
