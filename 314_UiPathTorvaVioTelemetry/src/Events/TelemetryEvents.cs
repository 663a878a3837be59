/*
 * Keeps each event name string as a constant in one place. Every value repeats the literal that
 * the matching event class passes to its base constructor, so renaming an event means editing both
 * that class and this constant; otherwise the two drift apart.
 */
namespace UiPath.TorvaVio.Telemetry.Events
{
    /// <summary>
    /// Central place for all the telemetry events names
    /// </summary>
    public static class TelemetryEvents
    {
        public const string RunDataExtractionScope = "DocUnderstanding.RunDataExtractionScope";
        public const string RunClassifyDocumentScope = "DocUnderstanding.RunClassifyDocumentScope";
        public const string RunDigitization = "DocUnderstanding.RunDigitization";
        public const string PresentValidationStation = "DocUnderstanding.PresentValidationStation";
        public const string PresentClassificationStation = "DocUnderstanding.PresentClassificationStation";
        public const string RunFormExtractor = "DocUnderstanding.RunFormExtractor";

        /// <summary>
        /// These four match the create and wait action event classes for validation and
        /// classification.
        /// </summary>
        public const string CreateDocumentValidationAction = "DocUnderstanding.CreateDocumentValidationAction";
        public const string CreateDocumentClassificationAction = "DocUnderstanding.CreateDocumentClassificationAction";
        public const string WaitForDocumentValidationAction = "DocUnderstanding.WaitForDocumentValidationAction";
        public const string WaitForDocumentClassificationAction = "DocUnderstanding.WaitForDocumentClassificationAction";
    }
}
