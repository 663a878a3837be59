namespace UiPath.OCR.Contracts.DataContracts
{
    /// <summary>
    /// Represents an OCR result.
    /// </summary>
    public class OCRResult
    {
        /// <summary>
        /// Gets or sets a <see cref="string"/> containing the OCR extracted text.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets a vector of <see cref="Word"/> structures containing the extracted words.
        /// </summary>
        public Word[] Words { get; set; }

        /// <summary>
        /// Gets or sets the confidence that the given token is one of the available ones (from 0-100)
        /// </summary>
        public int Confidence { get; set; }

        /// <summary>
        /// Gets or sets the skew angle in respect to horizontal axis
        /// </summary>
        public float SkewAngle { get; set; }

        /// <summary>
        /// Gets or sets the OCRCapabilities of the OCR Engine, describing its implemented abilities e.g. automatic checkbox detection.
        /// </summary>
        public OCRCapabilities OCRCapabilities { get; set; }

        /// <summary>
        /// Gets or sets a hash of the input image. Typically, this property is populated by cached results.
        /// </summary>
        public string ImageHash { get; set; }

        /// <summary>
        /// Gets or sets the model discovery such as the exact git commit reference used to train the current model or its user-friendly version.
        /// </summary>
        public OcrModelInfo OcrModelInfo { get; set; }

        /// <summary>
        /// Gets the default instance.
        /// </summary>
        public static OCRResult Empty { get; } = new OCRResult()
        {
            Text = string.Empty,
            Words = new Word[0],
            Confidence = 0,
            SkewAngle = 0,
            OCRCapabilities = new OCRCapabilities(),
        };
    }
}
