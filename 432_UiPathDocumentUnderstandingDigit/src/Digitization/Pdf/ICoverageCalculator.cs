using BitMiracle.Docotic.Pdf;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.Pdf
{
    /// <summary>
    /// Interface for different algorithms to compute image coverage.
    /// </summary>
    internal interface ICoverageCalculator
    {
        /// <summary>
        /// Computes the total image coverage on the given page.
        /// </summary>
        public float ComputeImageCoverage(PdfCollection<PdfPaintedImage> images, PdfPage page);
    }
}
