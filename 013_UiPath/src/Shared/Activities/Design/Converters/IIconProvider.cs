using System.Windows.Media;

namespace UiPath.Shared.Activities.Design.Converters
{
    /// <summary>
    /// Icon provider which can be used for obtaining a Drawing Image from a specified iconURL
    /// </summary>
    internal interface IIconProvider
    {
        /// <summary>
        /// Returns raw bytes. GetDefaultIcon supplies the image to use when there is none.
        /// </summary>
        byte[] DownloadIcon(string iconUrl);

        DrawingImage GetDefaultIcon();
    }
}
