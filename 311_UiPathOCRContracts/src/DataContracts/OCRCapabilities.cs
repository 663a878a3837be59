namespace UiPath.OCR.Contracts.DataContracts
{
    /// <summary>
    /// Describes the implemented OCR engine capabilities.
    /// </summary>
    public class OCRCapabilities
    {
        /// <summary>
        /// Gets or sets a value indicating whether the engine supports checkbox detection or not.
        /// </summary>
        public bool CheckboxDetectionSupport { get; set; }
    }
}
