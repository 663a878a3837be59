namespace UiPath.Presentations
{
    /// <summary>
    /// Shared string constants for presentation file handling.
    /// </summary>
    internal static class PowerPointConstants
    {
        /// <summary>
        /// The default extension used for PowerPoint files
        /// </summary>
        public static readonly string DefaultPowerPointExtension = ".pptx";

        /// <summary>
        /// The extension used for saving the presentation as an PDF document
        /// </summary>
        public static readonly string PdfExtension = ".pdf";

        /// <summary>
        /// The string value of the default Slide Master placeholder.
        /// </summary>
        public static readonly string DefaultSlideMasterPlaceHolder = "(default)";
    }
}
