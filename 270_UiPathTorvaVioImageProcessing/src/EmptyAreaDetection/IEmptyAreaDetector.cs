using System.Drawing;

namespace UiPath.TorvaVio.ImageProcessing.EmptyAreaDetection
{
    /// <summary>
    /// True when the image holds, after cleanup, too little ink to count as content.
    /// </summary>
    public interface IEmptyAreaDetector
    {
        /// <summary>
        /// Some images of dates may occur to have leading or trailing text causing the date to be cut off.
        /// The <see cref="EmptyAreaDetector" /> checks whether there is no text that is cut off.
        /// </summary>
        bool IsEmpty(Image originalImage);
    }
}
