/*
 * Relative endpoint names for the semantic proxy, kept as compile-time constants so every caller
 * uses the same strings. None starts with a slash, so each is a path segment rather than an
 * absolute URL.
 */
namespace UiPath.Semantic.Activities.Services
{
    internal static class ProxyEndpoints
    {
        /// <summary>
        /// Several processing endpoints share the process prefix, for example processCV, processOCR
        /// and processQA.
        /// </summary>
        public const string ComputerVision = "processCV";

        public const string OCR = "processOCR";

        public const string DocumentUnderstanding = "processDU";

        public const string AWS = "processAWS";

        public const string GoogleCloud = "processGCP";

        public const string GPT = "processGPT";

        public const string TransformValue = "transformations";

        public const string ValueMatching = "valueMatching";

        public const string SchemaMatching = "schemaMatching";

        public const string ServiceVersion = "serviceVersion";

        public const string ClientVersion = "clientVersion";

        public const string Feedback = "feedback";

        public const string Newsfeed = "newsfeed";

        public const string Telemetry = "telemetry";

        public const string Exception = "exception";

        public const string DataCollection = "dataCollection";

        public const string DomRelations = "domRelations";

        public const string QuestionAnswer = "processQA";

        public const string SourceType = "sourceType";

        public const string Configuration = "configuration";

        public const string Consumption = "consumption";

        /// <summary>
        /// Nested under the consumption segment, giving consumption/display.
        /// </summary>
        public const string ConsumptionDisplay = "consumption/display";

        public const string Registration = "registration";

        /// <summary>
        /// Nested under registration, giving registration/loginNotification.
        /// </summary>
        public const string RegistrationNotification = "registration/loginNotification";
    }
}
