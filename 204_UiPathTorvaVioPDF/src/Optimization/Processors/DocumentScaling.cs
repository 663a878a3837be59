/*
 * Decides which PDF pages are too wide and by what factor to shrink them, from a configured target
 * width and tolerance. A page needs resizing only when its width exceeds target plus tolerance;
 * its scale is then target divided by width, and 1 otherwise. For example, with target 1000 and
 * tolerance 100, width 1100 keeps scale 1 and width 2000 gets 0.5.
 */
using System.Drawing;
using System.Linq;
using BitMiracle.Docotic.Pdf;

namespace UiPath.TorvaVio.PDF.Optimization.Processors
{
    internal class DocumentScaling
    {
        private readonly ScalingConfiguration _configuration;

        public DocumentScaling(ScalingConfiguration configuration)
        {
            _configuration = configuration;
        }

        public bool PdfNeedsResizing(PdfDocument pdf)
        {
            return pdf.Pages.Any(PdfPageNeedsResizing);
        }

        public bool PdfPageNeedsResizing(PdfPage page)
        {
            return page.Width > _configuration.WidthTargetForResize + _configuration.WidthTolerance;
        }

        public float DetermineBestScale(Image image)
        {
            return DetermineBestScale(image.Width);
        }

        public float DetermineBestScale(PdfPage page)
        {
            // The page width is truncated to a whole number before the comparison.
            return DetermineBestScale((int)page.Width);
        }

        private float DetermineBestScale(int width)
        {
            return width > _configuration.WidthTargetForResize + _configuration.WidthTolerance ?
                (float)_configuration.WidthTargetForResize / (float)width :
                1.0f;
        }
    }
}
