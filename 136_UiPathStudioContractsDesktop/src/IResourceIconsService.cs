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

        /// <summary>Adds the resource dictionary at the address to the ones the icons are looked up in.</summary>
        void AddResourceUri(System.Uri uri);
    }

    /// <summary>
    /// The studio's icon resources: each member's name is the key that <see cref="IResourceIconsService"/>
    /// looks the icon up by.
    /// </summary>
    public interface IResources
    {
        DrawingImage FolderIcon { get; }

        DrawingImage SolutionFolderIcon { get; }

        DrawingImage QueueIcon { get; }

        DrawingImage AssetIcon { get; }

        DrawingImage EntityIcon { get; }

        DrawingImage ConnectionIcon { get; }
    }
}
