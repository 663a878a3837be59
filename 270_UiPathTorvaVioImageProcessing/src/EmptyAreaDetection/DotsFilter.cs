/*
 * Blob filter that rejects dot-like blobs: very small ones, and short blobs whose width/height
 * ratio and fill mark them as square or round specks.
 */
using AForge.Imaging;

namespace UiPath.TorvaVio.ImageProcessing.EmptyAreaDetection
{
    internal class DotsFilter : IBlobsFilter
    {
        public bool Check(Blob blob)
        {
            // When both sides are under 5 pixels, as in a 4x3 blob, the blob is rejected without
            // looking at its shape.
            if (blob.Rectangle.Width < 5 && blob.Rectangle.Height < 5)
            {
                return false;
            }

            var widthHeightRatio = (float) blob.Rectangle.Width / blob.Rectangle.Height;
            
            var isSmallSquareLooking = widthHeightRatio > 0.8 && widthHeightRatio < 1.2;
            var isSmallly = widthHeightRatio > 0.4 && widthHeightRatio < 1.4;
            
            var isFlat = blob.Rectangle.Height < 12;

            // An 8x7 blob has ratio 1.14 and height 7, so with fullness 0.6 it counts as an
            // irregular square and is removed. A 4x8 blob (ratio 0.5) is removed only if its
            // fullness exceeds 0.75.
            var isIrregularSquare = (isSmallSquareLooking && isFlat) && (blob.Fullness > 0.5);
            var isIrregularCircle = (isSmallly && isFlat) && (blob.Fullness > 0.75);

            return !isIrregularSquare && !isIrregularCircle;
        }
    }
}
