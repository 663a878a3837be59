namespace UiPath.OCR.Contracts.DataContracts
{
    /// <summary>
    /// Describes the OCR model version and origin.
    /// </summary>
    public class OcrModelInfo
    {
        /// <summary>
        /// Gets or sets the exact source code version of the ML training pipeline that was used for the current model.
        /// </summary>
        public string CommitSHA { get; set; }

        /// <summary>
        /// Gets or sets the version model, which consist in a short human readable and identifiable string.
        /// </summary>
        public string ReleaseVersion { get; set; }
    }
}
