using System.Drawing;
using AForge.Imaging;
using UiPath.DocumentProcessing.Contracts.Dom;

namespace UiPath.TorvaVio.ImageProcessing
{
    internal static class SkewAngleDetector
    {
        /// <summary>
        /// The counter-clockwise angle in degrees of the text lines on the page; rotating the image
        /// by its negative straightens them. A page without dark pixels gives 0.
        /// </summary>
        public static float Detect(Bitmap image)
        {
            return (float)new DocumentSkewChecker().GetSkewAngle(image);
        }

        /// <summary>
        /// Words read from a words or document model JSON already come with their angle, so the page
        /// is taken as straight (0); recognized images are measured.
        /// </summary>
        public static float Detect(Bitmap image, ProcessingSource processingSource)
        {
            if (processingSource == ProcessingSource.BasicTextJson || processingSource == ProcessingSource.DocumentModelJson)
            {
                return 0.0f;
            }

            return Detect(image);
        }
    }
}
