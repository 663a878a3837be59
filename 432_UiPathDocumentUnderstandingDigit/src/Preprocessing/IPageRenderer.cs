namespace UiPath.DocumentUnderstanding.Digitizer.Preprocessing
{
    /// <summary>
    /// Renders one page (a one-page PDF or an image) as a bitmap for the digitization steps.
    /// </summary>
    internal interface IPageRenderer
    {
        /// <summary>
        /// The page at the library's own resolution (for layout work); the caller owns the results.
        /// </summary>
        PageRendererResults PreProcessLowResolutionBitmap();

        /// <summary>
        /// The page at a resolution fit for OCR; the caller owns the results.
        /// </summary>
        PageRendererResults PreProcessHighResolutionBitmap();
    }
}
