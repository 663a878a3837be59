using System;
using System.Drawing;

namespace UiPath.TorvaVio.ImageProcessing.SignatureDetection
{
    /// <summary>
    /// Tells whether a field image holds handwriting by its ink: the share of dark pixels (luminance
    /// under half) among all pixels. An image with no pixels gives no answer; otherwise the score is
    /// the ink share relative to <see cref="FullInkRatio"/> (capped at 1), and a signature is
    /// reported from <see cref="MinInkRatio"/> up.
    /// </summary>
    internal class SignatureDetector : ISignatureDetector
    {
        public const float MinInkRatio = 0.01f;
        public const float FullInkRatio = 0.05f;

        public (bool? signature, float score) DetectSignature(Bitmap image)
        {
            if (image == null || image.Width == 0 || image.Height == 0)
            {
                return (null, 0f);
            }

            long dark = 0;
            for (var y = 0; y < image.Height; y++)
            {
                for (var x = 0; x < image.Width; x++)
                {
                    if (image.GetPixel(x, y).GetBrightness() < 0.5f)
                    {
                        dark++;
                    }
                }
            }

            var ratio = (float)dark / ((long)image.Width * image.Height);
            return (ratio >= MinInkRatio, Math.Min(1f, ratio / FullInkRatio));
        }
    }

    /// <summary>
    /// Used where no signature detection is wanted: it never answers.
    /// </summary>
    internal class NoSignatureDetectionEngine : ISignatureDetector
    {
        public (bool? signature, float score) DetectSignature(Bitmap image) => (null, 0f);
    }
}
