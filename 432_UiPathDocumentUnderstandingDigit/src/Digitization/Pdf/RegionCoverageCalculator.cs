/*
 * Computes the fraction of a page's area covered by painted images, counting overlaps once by
 * merging all image bounds into one region.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using BitMiracle.Docotic.Pdf;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.Pdf
{
    /// <summary>
    /// Takes the union of image bounds to compute the total image coverage.
    /// </summary>
    internal class RegionCoverageCalculator : ICoverageCalculator
    {
        public float ComputeImageCoverage(PdfCollection<PdfPaintedImage> images, PdfPage page)
        {
            // Reads the first image directly, so the collection must not be empty.
            using var region = new Region(images[0].Bounds.ToRectangleF());
            for (int idx = 1; idx < images.Count; idx++)
            {
                region.Union(images[idx].Bounds.ToRectangleF());
            }

            float result = 0;
            using var m = new Matrix();
            // The scans do not overlap, so summing their areas gives the union's area.
            var scans = region.GetRegionScans(m);
            foreach (var scan in scans)
            {
                result += scan.Width * scan.Height;
            }

            return result / (float)(page.Width * page.Height);
        }
    }
}
