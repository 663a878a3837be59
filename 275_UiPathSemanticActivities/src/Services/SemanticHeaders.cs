/*
 * HTTP header names as constants: most are built at compile time from a shared prefix through
 * constant string interpolation, the rest are fixed X-UIPATH names.
 */
namespace UiPath.Semantic.Activities.Services
{
    internal static class SemanticHeaders
    {
        private const string HeaderPrefix = "X-UIPATH-SEMANTIC";

        /// <summary>
        /// Expands to X-UIPATH-SEMANTIC-USER-ID.
        /// </summary>
        public const string UserId = $"{HeaderPrefix}-USER-ID";

        public const string WindowsUser = $"{HeaderPrefix}-WUSER";

        public const string Version = $"{HeaderPrefix}-VERSION";

        /// <summary>
        /// The prefix is joined with an underscore here, so the full name is
        /// X-UIPATH-SEMANTIC_BUILD-VERSION.
        /// </summary>
        public const string BuildVersion = $"{HeaderPrefix}_BUILD-VERSION";

        public const string SessionId = $"{HeaderPrefix}-SESSION-ID";

        public const string OperationId = $"{HeaderPrefix}-OPERATION-ID";

        public const string Megapixels = $"{HeaderPrefix}-MP";

        public const string Tokens = $"{HeaderPrefix}-TOKENS";

        public const string DetectionType = $"{HeaderPrefix}-DETECTION-TYPE";

        public const string Consumer = $"{HeaderPrefix}-CONSUMER";

        /// <summary>
        /// From here on the names do not use HeaderPrefix.
        /// </summary>
        public const string ApiVersion = "X-UIPATH-API-VERSION";

        public const string Metadata = "X-UIPATH-Metadata";

        public const string DocType = "X-UIPATH-Doctype";

        public const string License = "X-UIPATH-License";

        public const string QuestionAnswerType = "X-UIPATH-QA-TYPE";
    }
}
