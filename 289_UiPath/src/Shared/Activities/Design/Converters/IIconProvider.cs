/*
 * Supplies icon bytes downloaded from a URL, plus a default DrawingImage icon.
 */
using System.Windows.Media;

namespace UiPath.Shared.Activities.Design.Converters
{
    internal interface IIconProvider
    {
        byte[] DownloadIcon(string iconUrl);

        DrawingImage GetDefaultIcon();
    }
}
