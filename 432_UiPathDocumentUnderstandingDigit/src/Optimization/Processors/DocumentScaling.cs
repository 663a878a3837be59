using System.Linq;
using BitMiracle.Docotic.Pdf;

namespace UiPath.DocumentUnderstanding.Digitizer.Optimization.Processors
{
    /// <summary>
    /// Decides which pages are too wide and the factor that brings them to the target width.
    /// </summary>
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

        /// <summary>
        /// With <see cref="ScalingConfiguration.DontScale"/> no page is resized.
        /// </summary>
        public bool PdfPageNeedsResizing(PdfPage page)
        {
            return !_configuration.DontScale && page.Width > _configuration.WidthTargetForResize + _configuration.WidthTolerance;
        }

        /// <summary>
        /// Only widths above target plus tolerance are scaled, straight to the target; with target 1000 and
        /// tolerance 100, width 2000 gives 0.5, and 1050 gives 1.
        /// </summary>
        public float DetermineBestScale(PdfPage page)
        {
            var width = (int)page.Width;
            return PdfPageNeedsResizing(page) ? (float)_configuration.WidthTargetForResize / width : 1.0f;
        }
    }
}
