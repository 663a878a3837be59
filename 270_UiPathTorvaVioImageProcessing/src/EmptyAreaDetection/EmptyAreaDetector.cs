/*
 * Decides whether an image has no content left. It converts the image to black and white, strips
 * horizontal and then vertical black lines through LineRemoval, and removes small or edge-clipped
 * blobs. It reports empty when fewer than 20 black pixels remain. Each stage produces a new
 * bitmap, and the previous one is disposed as soon as the next exists.
 */
using System.Diagnostics;
using System.Drawing;
using AForge.Imaging.Filters;
using UiPath.TorvaVio.ImageProcessing.BackgroundRemoval;
using AForgeImaging = AForge.Imaging;

namespace UiPath.TorvaVio.ImageProcessing.EmptyAreaDetection
{
    internal class EmptyAreaDetector : IEmptyAreaDetector
    {
        private static readonly string DebugFolder = "";
        private static int s_debugCounter;

        public bool IsEmpty(Image originalImage)
        {
            Bitmap withoutHorizontalLines;

            using (var workImage = BackgroundRemoval.ImageUtils.MakeBlackAndWhiteImage(originalImage))
            {
                withoutHorizontalLines = LineRemoval.DeleteHorizontalBlackLines(workImage, 40);
            }

            Bitmap withoutVerticalLines;

            using (withoutHorizontalLines)
            {
                withoutVerticalLines = RemoveVerticalLines(withoutHorizontalLines);
            }

            using (withoutVerticalLines)
            {
                RemoveSmallObjectsInPlace(withoutVerticalLines);

                return BackgroundRemoval.ImageUtils.CountBlackPixels(withoutVerticalLines) < 20;
            }
        }

        /// <summary>
        /// Reuses the horizontal line remover by rotating the input 90 degrees first and the result
        /// 270 degrees afterwards, which restores the original orientation. The input bitmap is
        /// rotated in place, so it is still turned when this returns.
        /// </summary>
        private static Bitmap RemoveVerticalLines(Bitmap workImage)
        {
            workImage.RotateFlip(RotateFlipType.Rotate90FlipNone);

            var result = LineRemoval.DeleteHorizontalBlackLines(workImage, 20);
            
            try
            {
                result.RotateFlip(RotateFlipType.Rotate270FlipNone);
                return result;
            }
            catch
            {
                // If the rotation fails, the new bitmap is disposed here because the caller never
                // receives it.
                result?.Dispose();
                throw;
            }
        }

        private static void RemoveSmallObjectsInPlace(Bitmap bitmap)
        {
            // AForge blob filtering treats black as background. Black text on white is therefore
            // inverted so the text becomes the objects, then filtered, then inverted back so
            // CountBlackPixels sees what survived.
            new Invert().ApplyInPlace(bitmap);
            
            // A blob survives only if all three filters keep it. TruncatedTextFilter needs the
            // bitmap size to test whether a blob touches the edges.
            var filter = new BlobsFiltering
            {
                BlobsFilter = new CompositeFilter(new AForgeImaging.IBlobsFilter[]
                {
                    new SmallVerticalLineFilter(), new DotsFilter(), new TruncatedTextFilter(bitmap.Width, bitmap.Height)
                })
            };

            filter.ApplyInPlace(bitmap);
            
            new Invert().ApplyInPlace(bitmap);
        }

        [Conditional("DEBUG")]
        private static void SaveDebugImage(Image bitmap, string text)
        {
            if (string.IsNullOrEmpty(DebugFolder))
            {
                return;
            }

            bitmap.Save(DebugFolder + $"{s_debugCounter++}.{text}.png");
        }
    }
}
