using System.Windows.Media;

namespace UiPath.Studio.Contracts.Desktop.Wrappers
{
    /// <summary>
    /// The icons that the system shows for files.
    /// </summary>
    public interface IIconTools
    {
        /// <summary>The icon of the file's type, or null when none is known.</summary>
        DrawingImage GetFileIcon(string path);
    }
}
