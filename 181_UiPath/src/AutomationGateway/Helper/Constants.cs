/*
 * Helper-wide defaults: retry counts and delays, the local gateway URL, and names used to find the
 * studio executable.
 */
namespace UiPath.AutomationGateway.Helper
{
    public static class Constants
    {
        // Retries
        public const int DefaultRetryCountHigh = 20;
        public const int DefaultRetryCountLow = 3;
        /// <summary>
        /// Milliseconds, so the high retry count gives about 20 seconds of waiting.
        /// </summary>
        public const int TimeBetweenRetriesMs = 1000;

        public const string DefaultAutomationGatewayUrl = "http://localhost:666";
        public const string StudioExeEnvironmentVariableName = "UIPATH_STUDIO_EXE";

        // Config
        public const string StudioExeAppConfigEntry = "StudioExecutablePath";
        /// <summary>
        /// The {0} placeholder is filled with the gateway URL as a string.Format argument.
        /// </summary>
        public const string HttpClientStudioArgumentTemplate = "automation start --url {0}";
    }
}
