/*
 * Blob filter that removes short, thin vertical strokes (under 3 wide and under 15 tall) and any
 * blob under 5 tall. For example, 2x10 and 40x4 are removed and 2x20 is kept.
 */
using AForge.Imaging;
using AForgeImaging = AForge.Imaging;

namespace UiPath.TorvaVio.ImageProcessing.EmptyAreaDetection
{
    internal class SmallVerticalLineFilter : IBlobsFilter
    {
        public bool Check(Blob blob)
        {
            return !(blob.Rectangle.Width < 3 && blob.Rectangle.Height < 15) && !LookLikeSmallHorizontalLine(blob);
        }

        private bool LookLikeSmallHorizontalLine(Blob blob)
        {
            return blob.Rectangle.Height < 5;
        }
    }
}
