using System.Windows.Media;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// The studio's icons, looked up by resource key.
    /// </summary>
    public interface IResourceIconsService
    {
        Brush GetBrushFromKey(string key);

        DrawingImage GetDrawingImageFromKey(string key);
    }
}
