/*
 * Blob filter that removes small blobs touching the image edges: those under 12 pixels tall that
 * touch the top or bottom edge, and those under 12 pixels wide that touch the right edge. The left
 * edge is not tested.
 */
using AForgeImaging = AForge.Imaging;

namespace UiPath.TorvaVio.ImageProcessing.EmptyAreaDetection
{
    internal class TruncatedTextFilter : AForgeImaging.IBlobsFilter
    {
        private readonly int _imageWidth;
        private readonly int _imageHeight;

        public TruncatedTextFilter(int imageWidth, int imageHeight)
        {
            _imageWidth = imageWidth;
            _imageHeight = imageHeight;
        }

        public bool Check(AForgeImaging.Blob blob)
        {
            // Rectangle.Bottom is Y + Height, so it equals the image height when the blob reaches
            // the last row. In a 30-pixel-tall image, a blob at Y 22 with height 8 touches the
            // bottom.
            var touchUpperOrLowerBorder = blob.Rectangle.Top == 0 || blob.Rectangle.Bottom == _imageHeight;
            var touchedRightBorder = blob.Rectangle.Right == _imageWidth;
            
            var isThinButLongEnough = blob.Rectangle.Height < 12 && touchUpperOrLowerBorder;
            var isSmallButTouchesRightBorder = blob.Rectangle.Width < 12 && touchedRightBorder;

            return !isThinButLongEnough && !isSmallButTouchesRightBorder;
        }
    }
}
