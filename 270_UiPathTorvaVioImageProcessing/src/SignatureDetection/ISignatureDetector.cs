/*
 * Declares detection of a signature in a bitmap, returning a nullable flag with a float score.
 */
using System.Drawing;

namespace UiPath.TorvaVio.ImageProcessing.SignatureDetection
{
    internal interface ISignatureDetector
    {
        (bool? signature, float score) DetectSignature(Bitmap image);
    }
}
